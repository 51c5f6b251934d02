/*
 * Registers the authentication services with the Prism container. Most mappings use Register, so
 * each resolve builds a new object. The single-user view model and the facilitator token manager
 * are singletons, and IQuatetroRoles also gets one shared instance.
 */
using BriraTix.Authentication.Commands;
using BriraTix.Authentication.Model;
using BriraTix.Authentication.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Authentication.Module
{
    /// <summary>
    /// Prism identifies the module by this name, for example when another module declares a
    /// dependency on it.
    /// </summary>
    [Prism.Modularity.Module(ModuleName = "AuthenticationModule")]
    public class AuthenticationModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Transient, so each resolve creates a fresh QuatetroAuthenticate, which replaces the
            // static _roles. Sign-in state survives only through its static flags.
            containerRegistry.Register<IAuthenticate, QuatetroAuthenticate>();
            // RegisterInstance below maps IQuatetroRoles again, to one shared list. A single
            // resolve returns the last registration, so the shared list is what consumers get.
            containerRegistry.Register<IQuatetroRoles, QuatetroRoles>();
            containerRegistry.Register<IQuatetroRole, QuatetroRole>();
            containerRegistry.Register<IAuthenticationViewModel, AuthenticationViewModel>();
            containerRegistry.Register<IAuthenticationChangePasswordViewModel, AuthenticationChangePasswordViewModel>();
            containerRegistry.Register<IViewAuthenticationCommand, ViewAuthenticationCommand>();
            containerRegistry.Register<ICloseAuthenticationCommand, CloseAuthenticationCommand>();
            containerRegistry.Register<IAuthenticationAdminCloseCommand, AuthenticationAdminCloseCommand>();
            containerRegistry.Register<IAuthenticationAdminCloseCommand, AuthenticationAdminCloseCommand>();
            containerRegistry.Register<IAuthenticationChangePasswordCommand, AuthenticationChangePasswordCommand>();
            containerRegistry.Register<IAuthenticationChangePasswordCloseCommand, AuthenticationChangePasswordCloseCommand>();
            containerRegistry.Register<IAuthenticationChangePasswordSaveCommand, AuthenticationChangePasswordSaveCommand>();
            containerRegistry.Register<IAuthenticationChangePasswordShowAllCommand, AuthenticationChangePasswordShowAllCommand>();
            containerRegistry.Register<IAdminAuthenticationViewShowAllCommand, AdminAuthenticationViewShowAllCommand>();
            // Singleton, so every resolve of the single-user view model shares one state.
            containerRegistry.RegisterSingleton<IAuthenticationSingleUserViewModel, AuthenticationSingleUserViewModel>();
            containerRegistry.Register<IAuthenticationSingleUserFacilitatorViewModel, AuthenticationSingleUserFacilitatorViewModel>();
            containerRegistry.Register<IAuthenticationSingleUserViewCommand, AuthenticationSingleUserViewCommand>();
            containerRegistry.Register<ISingleUserFacilitatorViewCommand, SingleUserFacilitatorViewCommand>();
            containerRegistry.Register<IViewAuthentication, ViewAuthentication>();
            containerRegistry.Register<IAuthenticationSingleUserCloseCommand, AuthenticationSingleUserCloseCommand>();
            containerRegistry.Register<ISingleUserFacilitatorCloseCommand, SingleUserFacilitatorCloseCommand>();

            // One list is created at registration time. Every component that resolves
            // IQuatetroRoles adds to and clears this same list, which is how
            // QuatetroAuthenticate's sign-in results reach other code.
            var sisRoles = new QuatetroRoles();
            containerRegistry.RegisterInstance<IQuatetroRoles>(sisRoles);

            /* The facilitator sign-in session, its windows and the facilitator settings (no module of their own) */
            containerRegistry.RegisterSingleton<ITokenManager, BriraTix.Facilitator.Model.TokenManager>();
            containerRegistry.Register<IFacilitatorLoginRequirementCommand, BriraTix.Facilitator.Commands.FacilitatorLoginRequirementCommand>();
            containerRegistry.Register<IFacilitatorLoginSetupViewCommand, BriraTix.Facilitator.Commands.FacilitatorLoginSetupViewCommand>();
            containerRegistry.Register<IFacilitatorLoginViewCommand, BriraTix.Facilitator.Commands.FacilitatorLoginViewCommand>();
            containerRegistry.Register<IFacilitatorLoginErrorCommand, BriraTix.Facilitator.Commands.FacilitatorLoginErrorCommand>();
            containerRegistry.Register<IFacilitatorLoginLangaugeCommand, BriraTix.Facilitator.Commands.FacilitatorLoginLangaugeCommand>();
            containerRegistry.Register<IFacilitatorLoginSignOutConfirmCommand, BriraTix.Facilitator.Commands.FacilitatorLoginSignOutConfirmCommand>();
            containerRegistry.Register<IFacilitatorAdminViewCommand, BriraTix.Facilitator.Commands.FacilitatorAdminViewCommand>();
            containerRegistry.Register<IFacilitatorAdminSaveCommand, BriraTix.Facilitator.Commands.FacilitatorAdminSaveCommand>();
            containerRegistry.Register<IFacilitatorAdminCloseCommand, BriraTix.Facilitator.Commands.FacilitatorAdminCloseCommand>();
            containerRegistry.Register<IFacilitatorAdminUpdateViewControlPanelCommand, BriraTix.Facilitator.Commands.FacilitatorAdminUpdateViewControlPanelCommand>();
            containerRegistry.Register<IFacilitatorAdminUpdateViewModel, BriraTix.Facilitator.ViewModel.FacilitatorAdminUpdateViewModel>();
        }

        /// <summary>
        /// Nothing runs at initialization; the module only contributes registrations.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
