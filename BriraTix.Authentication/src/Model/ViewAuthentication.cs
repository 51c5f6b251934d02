/*
 * Shows the admin sign-in view in a given region and prepares its view model. LoadAuthentication
 * replaces the region's first view with a newly resolved AdminAuthenticationView. When the
 * DataContext is an AuthenticationViewModel, it then sets the Show all visibility and chooses the
 * user name from the Advanced message.
 */
using BriraTix.Authentication.View;
using BriraTix.Authentication.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System.Linq;
using System.Windows;

namespace BriraTix.Authentication.Model
{
    public class ViewAuthentication : IViewAuthentication
    {
        public void LoadAuthentication(IRegion region, IContainerProvider containerProvider, bool showAllVisible = true)
        {
            var view = containerProvider.Resolve<AdminAuthenticationView>();
            var sisMsg = containerProvider.Resolve<IMessages>();
            if (region.Views.Any())
            {
                region.Remove(region.Views.First());
            }
            region.Add(view);

            // Any other DataContext, including null, ends here, after the view has already been
            // added.
            if (!(view.DataContext is AuthenticationViewModel vm)) return;

            vm.AdminAuthenticationShowAllVisible = showAllVisible ? Visibility.Visible : Visibility.Collapsed;
            // When Advanced names the change-setting or proxy-settings screen, the restricted user
            // is prefilled and editable. An empty value or any other value prefills the
            // administrator and locks the field, so the last two branches behave the same.
            if (sisMsg.Advanced == sisMsg.getMessage("ChangeSetting") || sisMsg.Advanced == sisMsg.getMessage("ProxySettings"))
            {
                vm._username = sisMsg.getMessage("Restricted");
                vm.IsReadOnly = false;
                vm.IsEnabled = true;
            }
            else if (sisMsg.Advanced == "")
            {
                vm._username = sisMsg.getMessage("Administrator");
                vm.IsReadOnly = true;
                vm.IsEnabled = false;
            }
            else
            {
                vm._username = sisMsg.getMessage("Administrator");
                vm.IsReadOnly = true;
                vm.IsEnabled = false;
            }
        }
    }
}
