/*
 * Opens a 400x250 child window for single-user (kiosk mode) login. It initializes the window, sets
 * the window title from the "KioskModeLogin" message, and puts a SingleUserAuthentication view
 * into "CPRegionName", replacing the first view already there. Only then does it show the window.
 * Any exception is logged, and the window is not shown.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;
using BriraTix.Authentication.View;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticationSingleUserViewCommand : IAuthenticationSingleUserViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;


        public AuthenticationSingleUserViewCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            IMessages messages,
            ICustomLogger customLogger
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _msgCofig = messages;
            _customLogger = customLogger;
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
                IShowChildWindow _wc = _containerProvider.Resolve<IShowChildWindow>();
                int height = 250;
                int width = 400;
                _wc.InitializeChildWindow(
                   _containerProvider, height, width, true,
                   System.Windows.WindowStyle.SingleBorderWindow
                   );// window title needs to be changed single user login
                // The title is set only when ChildWindow, read after InitializeChildWindow, is a
                // WPF Window. Otherwise the window keeps its existing title.
                if (_msgCofig.ChildWindow is System.Windows.Window win)
                {
                    win.Title = _msgCofig.getMessage("KioskModeLogin");
                }
                // Unlike the close commands, there is no ContainsRegionWithName check. A missing
                // region throws, is logged below, and the popup never appears.
                IRegion región = _regionManager.Regions["CPRegionName"];
                SingleUserAuthentication pwdPage = _containerProvider.Resolve<SingleUserAuthentication>();

                // To avoid duplicates we will remove existing content
                if (región.Views.Any())
                {
                    // Only the first existing view is removed, and then the login view is added in
                    // its place.
                    región.Remove(región.Views.First());
                }
                región.Add(pwdPage);
                _wc.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
