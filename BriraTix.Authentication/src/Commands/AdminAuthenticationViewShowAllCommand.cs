/*
 * Backs out of the admin sign-in prompt to the control panel. Execute clears the Advanced
 * selector, resolves the control panel command, marks kiosk sign-in as not complete and runs that
 * command. Exceptions are logged and swallowed, so the caller never sees a failure.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;

namespace BriraTix.Authentication.Commands
{
    internal class AdminAuthenticationViewShowAllCommand : IAdminAuthenticationViewShowAllCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _sisMsg;
        private readonly IContainerProvider _containerProvider;

        public AdminAuthenticationViewShowAllCommand(IContainerProvider containerProvider, ICustomLogger customLogger, IMessages messages)
        {
            _containerProvider = containerProvider;
            _customLogger = customLogger;
            _sisMsg = messages;
        }

        public bool CanExecute(object user) => true;

        public event EventHandler CanExecuteChanged;

        public void Execute(object p)
        {
            try
            {
                // ViewAuthentication treats an empty Advanced as the administrator prompt, with a
                // read-only user name.
                _sisMsg.Advanced = string.Empty;
                var viewControlPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>();
                // Leaving the prompt is no sign-in: in kiosk mode the control panel asks again.
                viewControlPanelCommand.KioskControlPanelAuthenticationComplete = false;
                viewControlPanelCommand.Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
