/*
 * Opens the facilitator login error window unless the token manager reports that an error prompt
 * is already shown. The window receives the container, the logger, the token manager and the
 * parameter cast to FacilitatorLoginSetup, which is null when the parameter is of any other type.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.View;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    internal class FacilitatorLoginErrorCommand : IFacilitatorLoginErrorCommand
    {
        private readonly IContainerProvider _containerProvider ;
        private readonly ICustomLogger _customLogger;
        private readonly ITokenManager _tokenManager;

        public FacilitatorLoginErrorCommand(IContainerProvider containerProvider, ICustomLogger logger, ITokenManager tokenManager)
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
            // When the flag reads true, nothing opens and the call does nothing.
            if (_tokenManager.GetIsErrorPromptShown() == false)
            {
                FacilitatorLoginError facilitatorLoginError = new FacilitatorLoginError(_containerProvider, _customLogger, _tokenManager, param as FacilitatorLoginSetup);
                // A new window is created on each permitted call; Show displays it and Activate
                // brings it to the foreground.
                facilitatorLoginError.Show();
                facilitatorLoginError.Activate();
            }
        }
    }
}
