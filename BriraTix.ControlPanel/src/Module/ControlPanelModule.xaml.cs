/*
 * A Prism module that registers the control panel's view model and commands with the container.
 * The view model and the close command get a new instance per resolve. The view command is one
 * shared singleton, and StartAuthenticationCommand is registered as its own concrete type. A
 * failure during registration is logged and not rethrown.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;
using BriraTix.ControlPanel.ViewModel;
using BriraTix.ControlPanel.Commands;

namespace BriraTix.ControlPanel.Module;

[Prism.Modularity.Module(ModuleName = "ControlPanelModule")]
public class ControlPanelModule : Prism.Modularity.IModule
{
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
           // The logger is resolved outside the try block, so a failure here is not caught by the
           // handler below.
           ICustomLogger logger = ContainerLocator.Container.Resolve<ICustomLogger>();

           try
           {
            containerRegistry.Register<IControlPanelViewModel, ControlPanelViewModel>();
            containerRegistry.RegisterSingleton<IViewControlPanelCommand, ViewControlPanelCommand>();
            containerRegistry.Register<ICloseControlPanelCommand, ControlPanel.Commands.CloseControlPanelCommand>();
            containerRegistry.Register<StartAuthenticationCommand>();

           }
           catch (System.Exception ex)
           {
             
                logger.LogException(ex);

           }

        }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
