using BriraTix.Core.Interface;
using Prism.Ioc;
using System;

namespace BriraTix.Facilitator.Commands
{
    /// <summary>
    /// Enforces the manager setting that the player may only be used by a signed-in facilitator:
    /// while player_requires_facilitator_login is true and nobody is signed in, the sign-in setup
    /// window opens. param is ignored.
    /// </summary>
    internal class FacilitatorLoginRequirementCommand : IFacilitatorLoginRequirementCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ITokenManager _tokenManager;

        public FacilitatorLoginRequirementCommand(IContainerProvider containerProvider, IQuatetroConfig quatetroConfig, ITokenManager tokenManager)
        {
            _containerProvider = containerProvider;
            _quatetroConfig = quatetroConfig;
            _tokenManager = tokenManager;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            // Read as the other readers of the setting read it: only "true", in any case, requires
            // the sign-in.
            if (bool.TryParse(_quatetroConfig.getConfigValue("//settings//player_requires_facilitator_login"), out bool required)
                && required && !_tokenManager.GetIsSignedIn())
            {
                _containerProvider.Resolve<IFacilitatorLoginSetupViewCommand>().Execute(null);
            }
        }
    }
}
