using System.Collections.ObjectModel;
using System.Windows;
using BriraTix.Kiosk.Commands;
using BriraTix.Kiosk.View;
using BriraTix.Kiosk.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using BriraTix.Core.Interface;
using BriraTix.Kiosk.Model;

namespace BriraTix.Kiosk.Module
{
    /// <summary>
    /// Registers the kiosk course views, the logout timer pair and the shared assignment state.
    /// </summary>
    [Prism.Modularity.Module(ModuleName = "MyCoursesModule")]
    public class MyCoursesModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IMyCoursesViewModel, MyCoursesViewModel>();
            // Both the view model and the timer are singletons, so the timer and the warning
            // window always share one countdown.
            containerRegistry.RegisterSingleton<IUserLogoutTimerViewModel, UserLogoutTimerViewModel>();
            containerRegistry.Register<object, MyCoursesView>("MyCoursesView");
            containerRegistry.RegisterSingleton<IUserLogoutTimer, UserLogoutTimer>();            
            // One download for the player: the sign-in starts it, the administrator exit asks whether
            // it runs and cancels it.
            containerRegistry.RegisterSingleton<IDownloadContentPlayerCommand, DownloadContentPlayerCommand>();
            // Named bool instances default to false. The logged-off state itself is the IAppState
            // flag that the timeout sets and the timer's Closing handler reads.
            containerRegistry.RegisterInstance<bool>(false, "ReturnToSelfServiceSettingsAfterSelectFacilitator");
            containerRegistry.RegisterInstance<bool>(false, "AutoLoggedOffUser");
            // One shared list under this name, so every resolver sees the same enrolled
            // assignments.
            containerRegistry.RegisterInstance(new ObservableCollection<IAssignmentItem>(), "AssignmentsEnrolledList");
            // A single shared instance; callers use Create for fresh items.
            containerRegistry.RegisterInstance(new AssignmentItem() as IAssignmentItem);
            containerRegistry.RegisterSingleton<AssignmentChildSelectorView>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            IRegionViewRegistry regionViewRegistry = containerProvider.Resolve<IRegionViewRegistry>();
            // Views are created when these regions first appear, after all types above are
            // registered.
            regionViewRegistry.RegisterViewWithRegion("MyPlaylistRegion", typeof(MyPlaylist));
            regionViewRegistry.RegisterViewWithRegion("MyCoursesRegion", typeof(MyCourses));
        }
    }
}
