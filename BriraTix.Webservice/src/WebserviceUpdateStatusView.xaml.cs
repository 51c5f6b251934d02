/*
 * Loads the update-status view's XAML and makes the constructor's view model its data context.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Webservice
{
    public partial class WebserviceUpdateStatusView
    {
        public WebserviceUpdateStatusView(IWebserviceUpdateStatusViewModel ViewModel)
        {
            InitializeComponent();

            DataContext = ViewModel;
        }
    }
}
