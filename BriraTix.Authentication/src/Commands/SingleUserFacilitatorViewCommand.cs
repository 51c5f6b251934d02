/*
 * Opens the facilitator sign-in child window, with the content depending on whether the technician
 * role is held. With that role, the window is titled from "FacilitatorAuthenticate" and gets a
 * SingleUserFacilitatorSignIn view in "CPRegionName". In self-service training mode, the
 * technician role is then removed. Without the role, the authentication form is loaded into the
 * region and this command is stored as the selected command. In both branches Advanced is cleared
 * first, and the window is finally shown with true, where the other commands pass false.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;
using BriraTix.Authentication.View;

namespace BriraTix.Authentication.Commands
{
    public class SingleUserFacilitatorViewCommand : ISingleUserFacilitatorViewCommand
    {
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// This field is not readonly because Execute reassigns it in the non-technician branch.
        /// </summary>
        private IMessages _sisMsg;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IContainerProvider _containerProvider;

        public SingleUserFacilitatorViewCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger,
            IMessages messages,
            IQuatetroConfig sisConfig
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _sisMsg = messages;
            _sisConfig = sisConfig;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object p)
        {
            try
            {
                IQuatetroRoles _SisRoles = _containerProvider.Resolve<IQuatetroRoles>();
                IShowChildWindow _wc = _containerProvider.Resolve<IShowChildWindow>();

                _sisMsg.Advanced = "";

                if (_SisRoles.hasRole(RoleTypes.TECHNICIAN)) //if technician has logged in already
                {
                    // Both branches pass 0 for height and width, unlike the fixed sizes used by
                    // the other commands.
                    int height = 0;
                    int width = 0;
                    _wc.InitializeChildWindow(
                       _containerProvider, height, width, true,
                       System.Windows.WindowStyle.SingleBorderWindow
                       );
                    // The title is set only when ChildWindow is a WPF Window.
                    if (_sisMsg.ChildWindow is System.Windows.Window win)
                    {
                        win.Title = _sisMsg.getMessage("FacilitatorAuthenticate");
                    }
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    SingleUserFacilitatorSignIn sufsignin = _containerProvider.Resolve<SingleUserFacilitatorSignIn>();
                    // To avoid duplicates we will remove existing content
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                    region.Add(sufsignin);
                    // The config value is lowercased, so "Yes" or "YES" also match. A null value
                    // throws here, and the exception is logged below.
                    if (_sisConfig.getConfigValue("//training_module//selfservice_mode").ToLower().Equals("yes"))
                    {
                        // The role is removed after the sign-in view is already in the region, so
                        // later hasRole checks fail while the view stays.
                        _SisRoles.Remove(RoleTypes.TECHNICIAN);
                    }
                }
                else
                {
                    int height = 0;
                    int width = 0;

                    IViewAuthentication viewAuthentication = _containerProvider.Resolve<IViewAuthentication>();
                    _wc.InitializeChildWindow(
                       _containerProvider, height, width, true,
                       System.Windows.WindowStyle.SingleBorderWindow
                       );
                    IRegion región = _regionManager.Regions["CPRegionName"];
                    // Here false is passed, while the change-password command passes true for the
                    // same call.
                    viewAuthentication.LoadAuthentication(región, _containerProvider, false);
                    _sisMsg = _containerProvider.Resolve<IMessages>();// messages are assigned here deliberately to avoid pass error message from login
                    // The selected command is set on the freshly resolved messages object after
                    // the form loads, whereas the change-password command sets it before loading.
                    _sisMsg.SelectedCommand = _containerProvider.Resolve<ISingleUserFacilitatorViewCommand>();
                }
                _wc.PopupChildWindow(true);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
