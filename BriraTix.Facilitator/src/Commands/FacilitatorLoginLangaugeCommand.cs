/*
 * Opens the facilitator login language window and passes it the container, logger, token manager,
 * user settings and the parameter cast to FacilitatorLoginSetup.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.View;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    internal class FacilitatorLoginLangaugeCommand : IFacilitatorLoginLangaugeCommand
    {
        private readonly IContainerProvider _containerProvider ;
        private readonly ICustomLogger _customLogger;
        private readonly ITokenManager _tokenManager;
        private readonly IUserSettings _userSettings;

        public FacilitatorLoginLangaugeCommand(IContainerProvider containerProvider, ICustomLogger logger, ITokenManager tokenManager, IUserSettings userSettings)
        {
            _containerProvider = containerProvider;
            _customLogger = logger;
            _tokenManager = tokenManager;
            _userSettings = userSettings;
        }
        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        /*
         * params should contain the original facilitator login form object so it can be reopened
         * */
        public void Execute(Object param)
        {
            // The as cast yields null for any parameter that is not a FacilitatorLoginSetup, so
            // the window then receives null instead of the call throwing.
            FacilitatorLoginLangauge facilitatorLoginLanguage = new FacilitatorLoginLangauge(_containerProvider, _customLogger, _tokenManager, _userSettings, param as FacilitatorLoginSetup);
            // A separate window is built on every call; Activate brings it to the foreground after
            // Show.
            facilitatorLoginLanguage.Show();
            facilitatorLoginLanguage.Activate();
            
        }
    }
}
