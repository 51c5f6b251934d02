namespace Alchemy.WebView;

/// <summary>
/// Interaction logic for WebViewControl.xaml
/// </summary>
public partial class WebViewControl : System.Windows.Controls.UserControl
{
    /// <summary>
    /// Constructor
    /// </summary>
    public WebViewControl() : this(false, null) { }

    /// <summary>
    /// This constructor is not meant for public use
    /// </summary>
    public WebViewControl(bool enableDebugMode, string eoChildLocation)
    {
        // InitializeComponent must run first, since it creates EOWebControl; reading
        // EOWebControl.WebView before it would throw a null reference.
        InitializeComponent();

        // The API wraps the same WebView that LoadUrl and the WebView property expose, so all
        // three act on one browser instance.
        WebViewApi = new WebViewApi(new WebViewFacade(EOWebControl.WebView), enableDebugMode, eoChildLocation);
    }

    public Alchemy.WebView.Interfaces.IWebViewApi WebViewApi { get; set; }

    public EO.WebBrowser.WebView WebView => EOWebControl.WebView;

    public void LoadUrl(string url) => EOWebControl.WebView.Url = url;
}
