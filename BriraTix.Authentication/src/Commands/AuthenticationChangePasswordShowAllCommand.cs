/*
 * Saves a changed password the same way the save command does, and afterwards always runs the
 * control panel view command. The parameter is not cast here; it is handed unchanged to
 * SavePassword. On success, the first view in "CPRegionName" is removed if that region exists.
 * Unlike the save command, this does not close the child window and does not clear the password
 * fields on failure. An exception skips the control panel command and is only logged.
 */
using Prism.Ioc;
using Prism.Regions;
using BriraTix.Core.Interface;
using BriraTix.Authentication.Model;
using System;
using System.Windows.Controls;
using System.Linq;
using BriraTix.Authentication.View;

namespace BriraTix.Authentication.Commands
{
    internal class AuthenticationChangePasswordShowAllCommand : IAuthenticationChangePasswordShowAllCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IMessages msgCofig;
        private readonly IQuatetroConfig sisCofig;
        private readonly IViewControlPanelCommand _vcpCommand;
        public AuthenticationChangePasswordShowAllCommand(
            IRegionManager rvr,
            IMessages messages,
            IQuatetroConfig sisConfig,
            ICustomLogger customLogger,
            IViewControlPanelCommand vcpCommand
            )
        {
            _regionManager = rvr;
            msgCofig = messages;
            sisCofig = sisConfig;
            _customLogger = customLogger;
            _vcpCommand = vcpCommand;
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
                AuthenticationSavePassword sp = new AuthenticationSavePassword(_customLogger);
                // SavePassword receives the raw parameter, so its own checks decide what input is
                // accepted.
                bool isPasswordSaved = sp.SavePassword(p, msgCofig, sisCofig);
                if (isPasswordSaved)
                {

                    if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                    {
                        IRegion región = _regionManager.Regions["CPRegionName"];
                        // To avoid duplicates we will remove existing content
                        if (región.Views.Any())
                        {
                            región.Remove(región.Views.First());
                        }
                    }
                }
                // This runs whether or not the password was saved, and is skipped only when an
                // earlier step throws.
                _vcpCommand.Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
