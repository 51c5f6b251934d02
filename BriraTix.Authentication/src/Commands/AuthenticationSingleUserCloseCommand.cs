/*
 * Closes the single-user authentication child window. It clears the Advanced text on the injected
 * messages object, removes the first view from "CPRegionName" if that region exists, and then
 * closes the window. The steps match CloseAuthenticationCommand, except that here the messages
 * object comes from the constructor instead of being resolved at call time.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using System;
using System.Linq;

namespace BriraTix.Authentication.Commands
{
    public class AuthenticationSingleUserCloseCommand : IAuthenticationSingleUserCloseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _messages;
        public AuthenticationSingleUserCloseCommand(
            IContainerProvider containerProvider,
            IRegionManager rvr,
            ICustomLogger customLogger,
            IMessages messages
            )
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;
            _messages = messages;
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                // The text is cleared first, so it is reset even when a later region or window
                // step throws.
                _messages.Advanced = String.Empty;
                // Because of this guard, an unregistered region does not stop the child window
                // from closing.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion región = _regionManager.Regions["CPRegionName"];
                    // To avoid duplicates we will remove existing content
                    if (región.Views.Any())
                    {
                        región.Remove(región.Views.First());
                    }
                }
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
