/*
 * Opens the facilitator login setup window. The dependencies arrive through the constructor and
 * are held only to be passed to each new FacilitatorLoginSetup. They include the login view, login
 * error and login language commands. Before the window is shown, the token manager's
 * worksite-login flag is set to false.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.View;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    internal class FacilitatorLoginSetupViewCommand : IFacilitatorLoginSetupViewCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IRestService _restService;
        private readonly IFacilitatorLoginViewCommand _facilitatorLoginViewCommand;
        private readonly ITokenManager _tokenManager;
        private readonly ILmsAdminUpdateViewModel _lmsAdminUpdateViewModel;
        private readonly IFacilitatorLoginErrorCommand _facilitatorLoginErrorCommand;
        private readonly IFacilitatorLoginLangaugeCommand _facilitatorLoginLanguageCommand;
        private readonly IUserSettings _userSettings;

        /// <summary>
        /// Every dependency is stored unchanged, and each one is forwarded to the window; only the
        /// token manager is also used here directly.
        /// </summary>
        public FacilitatorLoginSetupViewCommand(
            IContainerProvider containerProvider,
            ICustomLogger logger,
            IRestService restService,
            IFacilitatorLoginViewCommand facilitatorLoginViewCommand,
            ITokenManager tokenManager,
            ILmsAdminUpdateViewModel lmsAdminUpdateViewModel,
            IFacilitatorLoginErrorCommand facilitatorLoginErrorCommand,
            IFacilitatorLoginLangaugeCommand facilitatorLoginLanguageCommand,
            IUserSettings userSettings)
        {
            _containerProvider = containerProvider;
            _customLogger = logger;
            _restService = restService;
            _facilitatorLoginViewCommand = facilitatorLoginViewCommand;
            _tokenManager = tokenManager;
            _lmsAdminUpdateViewModel = lmsAdminUpdateViewModel;
            _facilitatorLoginErrorCommand = facilitatorLoginErrorCommand;
            _facilitatorLoginLanguageCommand = facilitatorLoginLanguageCommand;
            _userSettings = userSettings;
        }
        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            FacilitatorLoginSetup facilitatorLoginSetup = new FacilitatorLoginSetup(_containerProvider, _customLogger,
                _restService, _facilitatorLoginViewCommand, _tokenManager, _lmsAdminUpdateViewModel, _facilitatorLoginErrorCommand, _facilitatorLoginLanguageCommand, _userSettings);
            // The flag is set after the window is constructed, so it is false when Show runs
            // whatever the constructor did.
            _tokenManager.SetIsWorksiteLogin(false);
            // A new window is created on every call; Show displays it and Activate brings it to
            // the foreground.
            facilitatorLoginSetup.Show();
            facilitatorLoginSetup.Activate();
        }
    }
}
