// Plain stand-in for the WPF host control of the commercial browser (EO.WebBrowser.Wpf.WebControl).
// It holds the WebView that XAML sets on it and draws nothing: there is no renderer behind it.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.WebBrowser.Wpf")]
[assembly: XmlnsDefinition("http://schemas.essentialobjects.com/wpf/", "EO.WebBrowser")]

namespace EO.WebBrowser.Wpf
{
    public class WebControl : Control
    {
        /// <summary>The browser view shown in this control; set in XAML as a property element.</summary>
        public WebView WebView { get; set; }
    }
}
