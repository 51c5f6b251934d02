/*
 * Registers the feedback admin view model and its commands with the Prism container, so that later
 * Resolve calls, such as the view model's lazy command getters, can build them. Prism's Register
 * maps each interface to a concrete type that is created anew on every resolve.
 */
using BriraTix.Feedback.Command;
using BriraTix.Feedback.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Modularity;

namespace BriraTix.Feedback.Module
{
    [Prism.Modularity.Module(ModuleName = "FeedbackModule")]
    public class FeedbackModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<IFeedbackAdminUpdateViewModel, FeedbackAdminUpdateViewModel>();
            containerRegistry.Register<IFeedbackAdminUpdateViewCommand, FeedbackAdminUpdateViewCommand>();
            containerRegistry.Register<IFeedbackAdminUpdateSaveCommand, FeedbackAdminUpdateSaveCommand>();
            containerRegistry.Register<IFeedbackAdminUpdateCloseCommand, FeedbackAdminUpdateCloseCommand>();
            containerRegistry.Register<IFeedbackAdminUpdateViewControlPanelCommand, FeedbackAdminUpdateViewControlPanelCommand>();
            containerRegistry.Register<IFeedbackLinkCommand, FeedbackLinkCommand>();
            // The checkbox command type comes from the core library rather than from this module's
            // own command namespace.
            containerRegistry.Register<IClickCheckBoxFromOtherControlCommand, BriraTix.Core.Commands.ClickCheckBoxFromOtherControlCommand>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
    }
}
