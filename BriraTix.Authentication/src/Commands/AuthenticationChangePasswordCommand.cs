/*
 * Opens the change-password dialog in a child window, and the user's role decides what goes in it.
 * A user with the technician role gets the password page placed directly into the "CPRegionName"
 * region. Any other user first gets the authentication form in that region, and this command is
 * recorded as the selected command in the shared messages object. Both paths size the window, fill
 * the region, and only then show the window; any exception is logged and not rethrown.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;
using BriraTix.Authentication.View;

namespace BriraTix.Authentication.Commands
{
    public class AuthenticationChangePasswordCommand : IAuthenticationChangePasswordCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public AuthenticationChangePasswordCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
        }

        /// <summary>
        /// This always returns true, and CanExecuteChanged is never raised here, so a control bound
        /// to this command stays enabled.
        /// </summary>
        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                //if its technician then display the change password page
                //else ask for authentication first
                IQuatetroRoles sisRoles = _containerProvider.Resolve<IQuatetroRoles>();
                IShowChildWindow _wc = _containerProvider.Resolve<IShowChildWindow>();
                // The technician branch skips authentication and uses a 380x220 window, which is
                // slightly larger than the 360x200 window used for the authentication form.
                if (sisRoles.hasRole(RoleTypes.TECHNICIAN))
                {
                    int height = 220;
                    int width = 380;
                    _wc.InitializeChildWindow(
                       _containerProvider, height, width, true,
                       System.Windows.WindowStyle.SingleBorderWindow
                       );

                    // Indexing Regions throws if no region with this name is registered. The catch
                    // below logs it, and PopupChildWindow is never reached.
                    IRegion región = _regionManager.Regions["CPRegionName"];

                    AuthenticationChangePassword pwdPage = _containerProvider.Resolve<AuthenticationChangePassword>();
                    // To avoid duplicates we will remove existing content
                    if (región.Views.Any())
                    {
                        región.Remove(región.Views.First());
                    }
                    región.Add(pwdPage);
                }
                else
                {
                    int height = 200;
                    int width = 360;
                    _wc.InitializeChildWindow(
                       _containerProvider, height, width, true,
                       System.Windows.WindowStyle.SingleBorderWindow
                       );


                    IRegion región = _regionManager.Regions["CPRegionName"];
                    // A fresh instance of this command's interface is stored as the selected
                    // command before the authentication form is loaded into the region.
                    _containerProvider.Resolve<IMessages>().SelectedCommand
                        = _containerProvider.Resolve<IAuthenticationChangePasswordCommand>();
                    _containerProvider.Resolve<IViewAuthentication>()
                        .LoadAuthentication(región, _containerProvider, true);
                }
                _wc.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
