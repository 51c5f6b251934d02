/*
 * Registers the feedback view model and its two commands, and publishes one view-model instance
 * under a fixed name so the views and the close command share it. On initialization it attaches
 * three summary views to named regions and logs any failure instead of throwing.
 */
namespace Alchemy.RealTimeFeedback.Module;

using System;
using View;
using Commands;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using ViewModel;
using BriraTix.Core.Interface;

[Module(ModuleName = "RealTimeFeedbackModule")]
public class RealTimeFeedbackModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.Register<IRealTimeFeedbackViewModel, RealTimeFeedbackViewModel>();

        containerRegistry.Register<IRealTimeFeedbackViewCommand, RealTimeFeedbackViewCommand>();
        containerRegistry.Register<ICloseRealTimeFeedbackViewCommand, CloseRealTimeFeedbackViewCommand>();

        // Resolving here creates the instance while types are still being registered. Later
        // unnamed resolutions still get new instances from the transient registration above; only
        // the named instance is shared.
        var singletonViewModel = ContainerLocator.Container.Resolve<IRealTimeFeedbackViewModel>();
        containerRegistry.RegisterInstance(singletonViewModel, "SingletonRealTimeFeedbackViewModel");
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        var customLogger = containerProvider.Resolve<ICustomLogger>();
        try
        {
            var registry = containerProvider.Resolve<IRegionViewRegistry>();

            registry.RegisterViewWithRegion("CourseSummaryRegion", typeof(CourseSummary));
            registry.RegisterViewWithRegion("MissedLastQuestionRegion", typeof(MissedLastQuestion));
            registry.RegisterViewWithRegion("IncorrectResponsesRegion", typeof(IncorrectResponses));
        }
        catch (Exception ex)
        {
            customLogger.LogException(ex);
        }
    }
}
