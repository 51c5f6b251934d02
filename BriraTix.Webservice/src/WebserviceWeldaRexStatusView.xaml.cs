/*
 * Loads the WeldaRex status view from its XAML and binds it to the view model passed in.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Webservice
{
    /// <summary>
    /// Interaction logic for WebserviceWeldaRexStatusView.xaml
    /// </summary>
    public partial class WebserviceWeldaRexStatusView
    {
        public WebserviceWeldaRexStatusView(IWebserviceWeldaRexStatusViewModel ViewModel)
        {
            // Runs first so the XAML-defined elements exist before the data context reaches them.
            InitializeComponent();

            DataContext = ViewModel;
        }
    }
}
