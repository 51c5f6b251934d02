/*
 * Opens the facilitator login window. The REST capability and user services, config, messages,
 * logger, token manager and updater task come in through the constructor. The user view model and
 * the web service status view model are resolved from the container on each Execute. All of them
 * are passed to a new FacilitatorLogin, which is then shown and activated.
 */
using BriraTix.Core.Interface;
using BriraTix.Facilitator.View;
using Alchemy.RestApi.Interfaces;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    internal class FacilitatorLoginViewCommand : IFacilitatorLoginViewCommand
    {
        private readonly IContainerProvider _containerProvider ;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messageFile;
        private readonly ITokenManager _tokenManager;
        private readonly IRestCapabilities _restCapabilities;
        private readonly IRestUser _restUser;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IUpdaterTask _updaterTask;

        /// <summary>
        /// The injected services are kept only to be forwarded to the login window; the command
        /// itself calls none of them.
        /// </summary>
        public FacilitatorLoginViewCommand(IContainerProvider containerProvider, IRestCapabilities restCapabilities, IRestUser restUser, IQuatetroConfig quatetroConfig,
            IMessages messageFile, ICustomLogger logger, ITokenManager tokenManager, IUpdaterTask updaterTask)
        {
            _containerProvider = containerProvider;
            _messageFile = messageFile;
            _restCapabilities = restCapabilities;
            _restUser = restUser;
            _quatetroConfig= quatetroConfig;
            _customLogger = logger;
            _tokenManager = tokenManager;
            _updaterTask = updaterTask;
        }
        public bool CanExecute(object param)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(Object param)
        {
            // These two are resolved on each call rather than injected, so the window gets
            // whatever instances the container supplies at that moment.
            IWebserviceWeldaRexStatusViewModel lmsStatusViewModel = _containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();
            IUserViewModel _userViewModel = _containerProvider.Resolve<IUserViewModel>();
            FacilitatorLogin facilitatorLogin = new FacilitatorLogin(_containerProvider, _restCapabilities, _restUser, _quatetroConfig, 
                _messageFile, _customLogger, _tokenManager, _userViewModel, lmsStatusViewModel, _updaterTask);
            facilitatorLogin.Show();
            facilitatorLogin.Activate();
        }
    }
}
