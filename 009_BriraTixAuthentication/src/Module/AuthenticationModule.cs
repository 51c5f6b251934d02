using BriraTix.Authentication.Commands;
using BriraTix.Authentication.Model;
using BriraTix.Authentication.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Authentication.Module
{
    [Prism.Modularity.Module(ModuleName = "AuthenticationModule")]
    public class AuthenticationModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IAuthenticate, QuatetroAuthenticate>();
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
            containerRegistry.RegisterSingleton<IAuthenticationSingleUserViewModel, AuthenticationSingleUserViewModel>();
            containerRegistry.Register<IAuthenticationSingleUserFacilitatorViewModel, AuthenticationSingleUserFacilitatorViewModel>();
            containerRegistry.Register<IAuthenticationSingleUserViewCommand, AuthenticationSingleUserViewCommand>();
            containerRegistry.Register<ISingleUserFacilitatorViewCommand, SingleUserFacilitatorViewCommand>();
            containerRegistry.Register<IViewAuthentication, ViewAuthentication>();
            containerRegistry.Register<IAuthenticationSingleUserCloseCommand, AuthenticationSingleUserCloseCommand>();
            containerRegistry.Register<ISingleUserFacilitatorCloseCommand, SingleUserFacilitatorCloseCommand>();

            var sisRoles = new QuatetroRoles();
            containerRegistry.RegisterInstance<IQuatetroRoles>(sisRoles);
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
