using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// XAML attached property, get:MessageLinks.Text="{Binding ...}" on a TextBlock: shows a message
    /// made by IMessages.getMessage(key, CommandNames), whose links read
    /// &lt;a href='{Binding Path=SomeCommand}' &gt;text&lt;/a&gt;. Each link becomes a Hyperlink that
    /// runs that command of the TextBlock's DataContext; the rest is plain text.
    /// </summary>
    public static class MessageLinks
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
            "Text", typeof(string), typeof(MessageLinks), new PropertyMetadata(null, OnTextChanged));

        private static readonly Regex Link =
            new Regex(@"<a href='\{Binding Path=(?<command>\w+)\}[^']*' >(?<text>[^<]*)</a>");

        public static string GetText(DependencyObject element) => (string)element.GetValue(TextProperty);

        public static void SetText(DependencyObject element, string value) => element.SetValue(TextProperty, value);

        private static void OnTextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = (TextBlock)element;
            var text = (string)e.NewValue ?? string.Empty;
            var end = 0;
            textBlock.Inlines.Clear();
            foreach (Match match in Link.Matches(text))
            {
                textBlock.Inlines.Add(new Run(text.Substring(end, match.Index - end)));
                var link = new Hyperlink(new Run(match.Groups["text"].Value));
                link.SetBinding(Hyperlink.CommandProperty, new Binding(match.Groups["command"].Value));
                textBlock.Inlines.Add(link);
                end = match.Index + match.Length;
            }
            textBlock.Inlines.Add(new Run(text.Substring(end)));
        }
    }
}
