// Plain stand-in for the MahApps.Metro control library (not served here): the one attached
// property a view sets, TextBoxHelper.Watermark, under the library's XAML namespace. It holds the
// value and draws nothing.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public static class TextBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null));

        public static string GetWatermark(DependencyObject element) => (string)element.GetValue(WatermarkProperty);

        public static void SetWatermark(DependencyObject element, string value) => element.SetValue(WatermarkProperty, value);
    }
}
