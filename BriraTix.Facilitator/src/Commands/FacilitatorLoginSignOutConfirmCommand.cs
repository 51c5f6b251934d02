/*
 * Opens the facilitator sign-out confirmation window, a new FacilitatorLogoutConfirm built with
 * the container, logger and token manager. The command parameter is ignored, and CanExecute always
 * returns true.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.View;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    internal class FacilitatorLoginSignOutConfirmCommand : IFacilitatorLoginSignOutConfirmCommand
    {
        private readonly IContainerProvider _containerProvider ;
        private readonly ICustomLogger _customLogger;
        private readonly ITokenManager _tokenManager;

        public FacilitatorLoginSignOutConfirmCommand(IContainerProvider containerProvider, ICustomLogger logger, ITokenManager tokenManager)
        {
            _containerProvider = containerProvider;
            _customLogger = logger;
            _tokenManager = tokenManager;
        }
        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(Object param)
        {
            // Nothing checks for an open window, so each call creates a separate one and repeated
            // calls can show several at once.
            FacilitatorLogoutConfirm facilitatorLoginLogoutConfirm = new FacilitatorLogoutConfirm(_containerProvider, _customLogger, _tokenManager);
            facilitatorLoginLogoutConfirm.Show();
            facilitatorLoginLogoutConfirm.Activate();
        }
    }
}
