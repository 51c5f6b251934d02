/*
 * Code-behind for a WPF view that loads its XAML, then makes the download-file view model it is
 * given its binding source.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Webservice
{
    /// <summary>
    /// Interaction logic for WebserviceDownloadFileView.xaml
    /// </summary>
    public partial class WebserviceDownloadFileView
    {
        public WebserviceDownloadFileView(IWebserviceDownloadFileViewModel vm)
        {
            InitializeComponent();

            DataContext = vm;
        }
    }
}
