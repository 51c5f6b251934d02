/*
 * Prism module that maps the display commands, the view models and a checkbox command from the
 * core assembly into the container; nothing runs at initialisation.
 */
using BriraTix.Core.Interface;
using BriraTix.Display.Commands;
using BriraTix.Display.ViewModel;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Display.Module;

[Prism.Modularity.Module(ModuleName = "DisplayModule")]
public class DisplayModule : IModule
{
    /// <summary>
    /// Register creates transient mappings in Prism, so each Resolve of these interfaces yields a
    /// new object. The commands above that resolve other commands therefore get fresh instances
    /// every time, including the presentation options admin view command that stores an instance of
    /// its own interface as SelectedCommand.
    /// </summary>
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IDisplayAdminUpdateViewCommand, DisplayAdminUpdateViewCommand>();
        containerRegistry.Register<IDisplayAdminUpdateCloseCommand, DisplayAdminUpdateCloseCommand>();
        containerRegistry.Register<IDisplayAdminUpdateSaveCommand, DisplayAdminUpdateSaveCommand>();
        containerRegistry.Register<IDisplayAdminUpdateViewControlPanelCommand, DisplayAdminUpdateViewControlPanelCommand>();

        containerRegistry.Register<IDisplayPresentationOptionsViewCommand, DisplayPresentationOptionsViewCommand>();
        containerRegistry.Register<IDisplayPresentationOptionsAdminViewCommand, DisplayPresentationOptionsAdminViewCommand>();
        containerRegistry.Register<IDisplayPresentationOptionsCloseCommand, DisplayPresentationOptionsCloseCommand>();
        containerRegistry.Register<IDisplayPresentationOptionsControlPanelViewCommand, DisplayPresentationOptionsControlPanelViewCommand>();

        containerRegistry.Register<IDisplayAdminUpdateViewModel, DisplayAdminUpdateViewModel>();
        containerRegistry.Register<IDisplayPresentationOptionsAdminUpdateViewModel, DisplayPresentationOptionsAdminUpdateViewModel>();
        // This mapping points at a type in the core assembly rather than one in this module.
        containerRegistry.Register<IClickCheckBoxFromOtherControlCommand, BriraTix.Core.Commands.ClickCheckBoxFromOtherControlCommand>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
}
