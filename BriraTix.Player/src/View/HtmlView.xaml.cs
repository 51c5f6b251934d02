namespace BriraTix.Player.View
{
    using System.Windows.Controls;
    using Alchemy.WebView;
    using Prism.Ioc;

    /// <summary>
    /// Html View.
    /// </summary>
    public partial class HtmlView : UserControl
    {
        /// <summary>Initializes a new instance of the <see cref="HtmlView"/> class.</summary>
        public HtmlView()
        {
            this.InitializeComponent();

            // A WPF element can have only one parent, so the shared control is detached from its
            // previous panel first.
            WebViewControl web = ContainerLocator.Container.Resolve<WebViewControl>("webViewController");

            if (web.Parent != null)
            {
                ((Panel)web.Parent).Children.Remove(web);
            }

            this.HtmlGrid.Children.Add(web);
        }
    }
}
