/*
 * Registers the remotes module's models, view models and commands with the Prism container. It
 * also registers four named DisplayData objects shared by the add, identify, remove and RF-channel
 * screens. The add model is built once during registration and stored as a named instance.
 */
using Prism.Ioc;
using Prism.Modularity;
using BriraTix.Remotes.Model;
using BriraTix.Remotes.ViewModel;
using BriraTix.Remotes.Commands;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Remotes.Module
{
    [Prism.Modularity.ModuleAttribute(ModuleName = nameof(RemotesModule))]
    public class RemotesModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Only the remotes model is a singleton, so every resolver shares one codes list;
            // types registered with Register get a new instance on each resolve.
            containerRegistry.RegisterSingleton<IRemotesModel, RemotesModel>();
            containerRegistry.Register<IRemoteAdminUpdateViewCommand, RemoteAdminUpdateViewCommand>();
            containerRegistry.Register<IRemoteAdminUpdateViewModel, RemoteAdminUpdateViewModel>();
            containerRegistry.Register<IRemotesManageViewModel, RemotesManageViewModel>();
            containerRegistry.Register<IRemoteAdminUpdateCloseCommand, RemoteAdminUpdateCloseCommand>();
            containerRegistry.Register<IRemoteAdminUpdateSaveCommand, RemoteAdminUpdateSaveCommand>();
            containerRegistry.Register<IRemoteAdminUpdateViewControlPanelCommand, RemoteAdminUpdateViewControlPanelCommand>();

            containerRegistry.Register<IRemoteAddNewViewModel, RemoteAddNewViewModel>();
            containerRegistry.Register<IRemoteAddNewCommand, RemoteAddNewCommand>();
            containerRegistry.Register<IRemoteManageViewCommand, RemoteManageViewCommand>();
            containerRegistry.Register<IRemoteIdentifyCommand, RemoteIdentifyCommand>();
            containerRegistry.Register<IRemoteIdentifyViewModel, RemoteIdentifyViewModel>();
            containerRegistry.Register<IRemoteAddNewModel, RemoteAddNewModel>();

            // Each DisplayData is registered as an instance under its own name, so every resolve
            // of that name returns the same object; RemoteAddNewModel resolves "DisplayData".
            var addDisplayData = new DisplayData();
            var identifyDisplayData = new DisplayData();
            var removeDisplayData = new DisplayData();
            var rfChannelDisplayData = new DisplayData();

            containerRegistry.RegisterInstance(addDisplayData, "DisplayData");
            containerRegistry.RegisterInstance(identifyDisplayData, "DisplayDataIdentify");
            containerRegistry.RegisterInstance(removeDisplayData, "DisplayDataRemove");
            containerRegistry.RegisterInstance(rfChannelDisplayData, "DisplayDataRfChannel");

            // Builds the add model now through the global container and registers that object
            // under "RemoteAdd". Its constructor resolves the "DisplayData" instance, so this line
            // must stay after those registrations. Unnamed resolves of IRemoteAddNewModel still
            // create new models.
            var remoteAddNewModel = ContainerLocator.Container.Resolve<IRemoteAddNewModel>();
            containerRegistry.RegisterInstance(remoteAddNewModel, "RemoteAdd");
            containerRegistry.Register<IRemoteRemoveCommand, RemoteRemoveCommand>();
            containerRegistry.Register<IRemoteRemoveViewModel, RemoteRemoveViewModel>();
            containerRegistry.Register<IRemoteResetCommand, RemoteResetCommand>();
            containerRegistry.Register<IRemoteTestRfChannelViewModel, RemoteTestRfChannelViewModel>();
            containerRegistry.Register<IRemoteTestRfChannelViewCommand, RemoteTestRfChannelViewCommand>();
            containerRegistry.Register<IRemoteTestRfChannelRegisterCommand, RemoteTestRfChannelRegisterCommand>();
            containerRegistry.Register<IRemoteTestRfChannelRegisterNewModel, RemoteTestRfChannelRegisterNewModel>();
            containerRegistry.Register<IRemoteTestRfChannelAnswerCommand, RemoteTestRfChannelAnswerCommand>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
