/*
 * Prism module named LMSModule that maps the LMS admin and proxy commands, the view models and the
 * download timeout type to their interfaces. Each Register call is a transient registration, so
 * every resolve through these interfaces creates a new instance. OnInitialized does no work, so
 * nothing is shown or resolved when the module loads.
 */
using BriraTix.Core.Interface;
using BriraTix.LMS.Commands;
using BriraTix.LMS.ViewModel;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.LMS.Module
{
    [Prism.Modularity.Module(ModuleName = "LMSModule")]
    public class LMSModule : IModule
    {
        public LMSModule()
        {
        }
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            //view model
           containerRegistry.Register<ILmsAdminUpdateViewModel, LmsAdminUpdateViewModel>();
           //commands
           containerRegistry.Register<ILmsAdminUpdateViewCommand, LmsAdminUpdateViewCommand>();
           containerRegistry.Register<ILmsAdminUpdateSaveCommand, LmsAdminUpdateSaveCommand>();
           containerRegistry.Register<ILmsAdminUpdateProxySettingsCommand, LmsAdminUpdateProxySettingsCommand>();
           containerRegistry.Register<ILmsAdminUpdateCloseCommand, LmsAdminUpdateCloseCommand>();
           containerRegistry.Register<ILmsAdminUpdateViewControlPanelCommand, LmsAdminUpdateViewControlPanelCommand>();
           containerRegistry.Register<ILmsAdminUpdateOpenLmsUrlCommand, LmsAdminUpdateOpenLmsUrlCommand>();
           containerRegistry.Register<ILMSDownloadTimeOutIntegers, LMSDownloadTimeOutIntegers>();
           
           // These three registrations supply the proxy update view command, its view model, and
           // the control panel command that LMSProxyUpdateViewCommand stores as selected.
           containerRegistry.Register<ILMSProxyUpdateViewCommand, LMSProxyUpdateViewCommand>();
           containerRegistry.Register<ILMSProxyUpdateViewModel, LMSProxyUpdateViewModel>();
           containerRegistry.Register<ILmsProxyUpdateViewControlPanelCommand,LmsProxyUpdateViewControlPanelCommand>();
           
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
