using BriraTix.Core.Interface;
using BriraTix.Presentation.View;
using BriraTix.Presentation.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BriraTix.Presentation.Module;

/// <summary>
/// The presentation screen: one view model, shared with the player and the playlist commands, and
/// the view the guided steps navigate to by name in the main content region.
/// </summary>
[Module(ModuleName = "PresentationModule")]
public class PresentationModule : IModule
{
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IPresentationViewModel, PresentationViewModel>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        containerProvider.Resolve<IRegionViewRegistry>().RegisterViewWithRegion("MainContentRegionName", typeof(PresentationView));
    }
}
