// Plain stand-in for the MaterialDesignThemes control library (not served here): the one attached
// property a view sets, TextFieldAssist.SuffixText, under the library's XAML namespace. It holds the
// value and draws nothing.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public static class TextFieldAssist
    {
        public static readonly DependencyProperty SuffixTextProperty = DependencyProperty.RegisterAttached(
            "SuffixText", typeof(string), typeof(TextFieldAssist), new PropertyMetadata(null));

        public static string GetSuffixText(DependencyObject element) => (string)element.GetValue(SuffixTextProperty);

        public static void SetSuffixText(DependencyObject element, string value) => element.SetValue(SuffixTextProperty, value);
    }
}
