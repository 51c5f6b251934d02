/*
 * Builds the download view from its XAML and binds it to the view model it is given.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Webservice
{
    /// <summary>
    /// Interaction logic for WebserviceDownloadView.xaml
    /// </summary>
    public partial class WebserviceDownloadView
    {
        public WebserviceDownloadView(IWebserviceDownloadViewModel ViewModel)
        {
            InitializeComponent();

            // Child elements inherit this as their binding source unless they set their own.
            DataContext = ViewModel;
        }
    }
}
