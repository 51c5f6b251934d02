/*
 * A Prism module that registers no types. Once initialised, it registers HeaderView with the
 * MainContentRegionName region, so the view is created when that region appears.
 */
using BriraTix.Shell.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BriraTix.Shell.Modules
{
    [Module(ModuleName = "HeaderModule")]
    public class HeaderModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            containerProvider.Resolve<IRegionViewRegistry>().RegisterViewWithRegion("MainContentRegionName", typeof(Views.HeaderView));
        }
    }
}
