using BriraTix.Core.Interface;

namespace BriraTix.Webservice.View
{
    /// <summary>
    /// The progress window of a sync or upload: title, progress, the server's status lines and the
    /// buttons shown when the run ends.
    /// </summary>
    public partial class WebserviceView
    {
        public WebserviceView(IWebserviceViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;
        }
    }
}
