/*
 * Sets up the course module for a Prism application. RegisterTypes binds the course view models,
 * commands and repositories, then at once builds and registers the shared course data: the menu
 * course list, playlists, learning plans, parent courses and the tree collections built from them.
 * Later steps resolve instances that earlier steps registered, so the order of its statements
 * matters, and one exception ends the rest of the setup. OnInitialized then places the course
 * views into named regions. GetMenuLocales collects the distinct locales of the courses in the
 * "AllTree" collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Xml.Linq;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.Player.Infrastructure.Dapper;
using BriraTix.Core.Interface;
using BriraTix.Course.Commands;
using BriraTix.Course.Model;
using BriraTix.Course.View;
using BriraTix.Course.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

namespace BriraTix.Course.Module;

/// <summary>
/// The module is registered under the name "CourseModule", and the sort hint "02" places its views
/// by string order among the other modules.
/// </summary>
[Prism.Modularity.Module (ModuleName = "CourseModule")]
[ViewSortHint ("02")]
public class CourseModule : IModule
{
  /// <summary>
  /// Runs while the container is still being built, yet it resolves through
  /// ContainerLocator.Container. This works only for services that are already registered,
  /// including the ones this method registered a few lines earlier.
  /// </summary>
  public void RegisterTypes (IContainerRegistry containerRegistry)
  {
    var CustomLogger
     = ContainerLocator.Container.Resolve<ICustomLogger> ();
    // The whole setup shares one try block. If any step throws, the exception is logged and every
    // registration after it is skipped, so the views that need those instances later will not find
    // them.
    try
    {
      #region ViewModels
      // Register gives a new instance on each resolve. Each command in this method is registered
      // that way. RegisterSingleton gives one instance that all consumers share, so each view
      // model below keeps its state across views.
      containerRegistry.Register<IRemoveEnrolledCourseCommand, RemoveEnrolledCourseCommand> ();
      containerRegistry.RegisterSingleton<ICourseViewModel, CourseViewModel> ();
      containerRegistry.RegisterSingleton<IEditPlaylistViewModel, EditPlaylistViewModel> ();
      containerRegistry.RegisterSingleton<ISavePlaylistViewModel, SavePlaylistViewModel> ();
      containerRegistry.RegisterSingleton<ICourseInfoViewModel, CourseInfoViewModel> ();
      containerRegistry.RegisterSingleton<ILpChildSelectorViewModel, LpChildSelectorViewModel> ();

      #endregion

      #region Commands

      containerRegistry.Register<IClickCompanySpecificCategoryCheckboxCommand, ClickCompanySpecificCategoryCheckboxCommand> ();
      containerRegistry.Register<IClickCheckboxCommand, ClickCheckboxCommand> ();
      containerRegistry.Register<IClickCategoryCheckboxCommand, ClickCategoryCheckboxCommand> ();
      containerRegistry.Register<IEnrollCourseCommand, EnrollCourseCommand> ();
      containerRegistry.Register<IMoveUpEnrolledCourseCommand, MoveUpEnrolledCourseCommand> ();
      containerRegistry.Register<IMoveDownEnrolledCourseCommand, MoveDownEnrolledCourseCommand> ();
      containerRegistry.Register<IViewCourseInfoCommand, ViewCourseInfoCommand> ();
      containerRegistry.Register<ILpChildSelectorCommand, LpChildSelectorCommand> ();
      containerRegistry.Register<ICopyPlaylistViewCommand, CopyPlaylistViewCommand> ();
      containerRegistry.Register<IRenamePlaylistViewCommand, RenamePlaylistViewCommand> ();
      containerRegistry.Register<ICopyPlaylistCommand, CopyPlaylistCommand> ();
      containerRegistry.Register<IRemovePlaylistCommand, RemovePlaylistCommand> ();
      containerRegistry.Register<IRenamePlaylistCommand, RenamePlaylistCommand> ();
      containerRegistry.Register<ISavePlaylistViewCommand, SavePlaylistViewCommand> ();
      containerRegistry.Register<ISavePlaylistCommand, SavePlaylistCommand> ();
      containerRegistry.Register<IRestoreLastPlaylistCommand, RestoreLastPlaylistCommand> ();
      containerRegistry.Register<IRemoveLocalFilterCommand, RemoveLocalFilterCommand> ();
      #endregion


      containerRegistry.Register<IPlayListRepository, PlayListRepository> ();
      containerRegistry.Register<ILearningPlanRepository, LearningPlanRepository> ();
      containerRegistry.Register<IParentRepository, ParentRepository> ();
      // This one collection is filled from the database by the library menu, and all the tree
      // builders below take their items from it.
      var menuCourseList = new ObservableCollection<IMenuCourseItem> ();
      containerRegistry.RegisterInstance (menuCourseList, "MenuCourseList");

      var i_LibraryMenu
        = new LibraryMenu (
                          ContainerLocator.Container.Resolve<ICustomLogger> (),
                          ContainerLocator.Container.Resolve<IQuatetroConfig> (),
                          ContainerLocator.Container.Resolve<IMessages> (),
                          ContainerLocator.Container.Resolve<ICourseRepository> (),
                          ContainerLocator.Container.Resolve<ITestRepository> (),
                          ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>> (name
                          : "PlaybookCourseList"),
                          ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>> (name
                          : "BuiltInCourseList"),
                          ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>> (name
                          : "CreatorCourseList"));

      // Registered before LoadCourses runs. The library menu is resolvable even if loading the
      // courses then throws.
      containerRegistry.RegisterInstance<ILibraryMenu> (i_LibraryMenu);
      i_LibraryMenu.LoadCourses (menuCourseList);
      var i_QuatetroRegistry = ContainerLocator.Container.Resolve<IQuatetroRegistry> ();

      var i_QuatetroConfig = ContainerLocator.Container.Resolve<IQuatetroConfig> ();

      // The tree builder is created directly, not by the container. It reads its connection
      // string, media location and locale once, when it is built.
      var i_MenuTreeBuilding = new MenuTreeBuilding (i_QuatetroConfig.DBConnectionString_OS, ContainerLocator.Container)
                               {
                                 ClientMediaLocation = i_QuatetroRegistry.ClientMediaLocation,
                                 Locale              = i_QuatetroConfig.getConfigValue ("//startup//locale")
                               };
      // Named "TreeBuilding". The tree-building steps below resolve it by that name.
      containerRegistry.RegisterInstance<IMenuTreeBuilding> (i_MenuTreeBuilding, "TreeBuilding");


      containerRegistry.RegisterInstance<IPlayList> (new PlayList (ContainerLocator
                                                                  .Container
                                                                  .Resolve<IPlayListRepository> ()), "PlaylistList");
      containerRegistry.RegisterInstance<IDbLearningPlans> (new DbLearningPlans (i_QuatetroConfig,
                                                                                 ContainerLocator
                                                                                  .Container
                                                                                  .Resolve<ILearningPlanRepository> (),
                                                                                 CustomLogger));
      containerRegistry.RegisterInstance<IDbParent> (new DbParent (ContainerLocator.Container.Resolve<IParentRepository> (),
                                                           CustomLogger));
      // GetLearningPlansNotExpired runs here, once. The registered collection is a snapshot taken
      // at startup.
      containerRegistry.RegisterInstance (ContainerLocator.Container.Resolve<IDbLearningPlans> ()
                                                          .GetLearningPlansNotExpired (), "LearningPlansCollection");

      containerRegistry.RegisterInstance (ContainerLocator.Container.Resolve<IDbParent> ()
                                                          .GetParentCourses (), "ParentsCollection");
      ContainerLocator.Container.Resolve<IPlayList> (name: "PlaylistList").LoadPlaylists ();


      // The playlist instance is passed through an `as` cast to ObservableCollection<IDbPlaylist>.
      // If the registered IPlayList object is not that collection type, the builder receives null.
      var playlistTree
        = ContainerLocator.Container.Resolve<IMenuTreeBuilding> (name
                                                                   : "TreeBuilding")
                          .CreatePlaylistTreeCollection (menuCourseList,
                                                         ContainerLocator.Container.Resolve<IPlayList> (name
                                                                                                         : "PlaylistList") as ObservableCollection<IDbPlaylist>);

      var playlistGroup
        = ContainerLocator.Container.Resolve<IMenuTreeBuilding> (name
                                                                   : "TreeBuilding")
                          .CreatePlaylistGroupCollection (menuCourseList,
                                                          ContainerLocator.Container.Resolve<IPlayList> (name
                                                                                                          : "PlaylistList") as ObservableCollection<IDbPlaylist>);

      // Unlike the playlist trees, the category tree pairs the menu items with the built-in course
      // list, not with playlists.
      var categoryTree
        = ContainerLocator.Container.Resolve<IMenuTreeBuilding> (name
                                                                   : "TreeBuilding")
                          .CreateCategoryTreeCollection (menuCourseList,
                                                         ContainerLocator.Container.Resolve<ObservableCollection<Icourse_config>> (name
                                                          : "BuiltInCourseList"));

      var allTree
        = ContainerLocator.Container.Resolve<IMenuTreeBuilding> (name
                                                                   : "TreeBuilding")
                          .CreateAllTreeCollection (menuCourseList);


      
      // Register both courses list and tree list as available items to be useed in different places
      containerRegistry.RegisterInstance (playlistTree, "PlaylistTree");
      // Each tree is registered under its own name. Consumers must resolve it with the same string
      // and the exact collection type that the builder returned.
      containerRegistry.RegisterInstance (categoryTree, "CategoryTree");
      containerRegistry.RegisterInstance (allTree,      "AllTree");
      containerRegistry.RegisterInstance (playlistGroup,"PlaylistGroup");
      // CoursesEnrolledList starts empty. It is a separate collection from MenuCourseList.
      containerRegistry.RegisterInstance (new ObservableCollection<IMenuCourseItem> (), "CoursesEnrolledList");

      // These three global lists and GlobalFeedbacks are registered empty here. Whatever resolves
      // them by name shares the same instances and fills them.
      containerRegistry.RegisterInstance (new ObservableCollection<KeyValuePair<string, string>> (),
                                          "GlobalCourseLocales");
      containerRegistry.RegisterInstance (new ObservableCollection<KeyValuePair<string, string>> (),
                                          "GlobalCourseSubTitles");
      containerRegistry.RegisterInstance (new ObservableCollection<KeyValuePair<string, string>> (),
                                          "GlobalGameTypeList");
      containerRegistry.RegisterInstance (new ObservableCollection<string> (),
                                          "GlobalFeedbacks");
      containerRegistry.RegisterInstance (GetMenuLocales (ContainerLocator.Container), "MenuLocalesList");
      containerRegistry.RegisterInstance (i_QuatetroConfig.getConfigValue ("//startup//locale"), "DefaultMenuLocale");

      // SelectedItems starts empty and is shared by name.
      containerRegistry.RegisterInstance (new ObservableCollection<IMenuCourseItem> (), "SelectedItems");
      // The sort is added to the WPF default view of the AllTree collection. Controls bound to
      // that view show the items in ascending CourseName order, while the collection itself keeps
      // its original order.
      CollectionViewSource.GetDefaultView (ContainerLocator.Container.Resolve<ObservableCollection<IMenuCourseItem>> (name
                     : "AllTree"))
                          .SortDescriptions
                          .Add (new SortDescription ("CourseName", ListSortDirection.Ascending));
    }
    catch (Exception e)
    {
      // Errors are logged, not rethrown, so module loading carries on with a partial set of
      // registrations.
      CustomLogger.LogExceptionMessage (e);
    }
  }

  /// <summary>
  /// Runs after all modules have registered their types.
  /// </summary>
  public void OnInitialized (IContainerProvider containerProvider)
  {
    ///Register Views to regions
    var CustomLogger
      = containerProvider.Resolve<ICustomLogger> ();
    try
    {
      var regionViewRegistry = containerProvider.Resolve<IRegionViewRegistry> ();

      // RegisterViewWithRegion links a view type to a region name. Prism creates the view when a
      // region with that name appears in the shell.
      regionViewRegistry.RegisterViewWithRegion ("MainContentRegionName", typeof (CourseView));
      // EnrolledCoursesInfoView is linked to two regions, so each region that appears gets its own
      // instance of the view.
      regionViewRegistry.RegisterViewWithRegion ("CourseInfoCourseRegion", typeof (EnrolledCoursesInfoView));
      regionViewRegistry.RegisterViewWithRegion ("CourseInfoPresentionRegion", typeof (EnrolledCoursesInfoView));
    }
    catch (Exception e)
    {
      CustomLogger.LogExceptionMessage (e);
    }
  }

  /// <summary>
  /// Reads the locale elements of every course in AllTree and returns one key/value pair per
  /// distinct locale value. The key is the locale value, and the value is the message text that
  /// IMessages returns for that key.
  /// </summary>
  public ObservableCollection<KeyValuePair<string, string>> GetMenuLocales (IContainerProvider containerProvider)
  {
    var menuCourseList = containerProvider.Resolve<ObservableCollection<IMenuCourseItem>> (name: "AllTree");
    var CustomLogger = containerProvider.Resolve<ICustomLogger> ();
    var messages     = containerProvider.Resolve<IMessages> ();
    var menuLocales = new ObservableCollection<KeyValuePair<string, string>> ();

    foreach (var loader in menuCourseList)
    {
      // CourseLocales is cast element by element to XElement. An item that is not an XElement
      // makes Cast throw, and that exception is outside the try block below.
      foreach (var element in loader.CourseLocales.Cast<XElement> ().ToList ())
      {
        // Duplicates are found by comparing element values. For example, courses with locales
        // "en","de" and "en" give two entries, "en" and "de", in the order they were first seen.
        if (!menuLocales.Any (z => z.Key == element.Value))
          try
          {
            menuLocales.Add (new (element.Value, messages.getMessage (element.Value)));
          }
          catch (Exception e)
          {
            // A failed message lookup is logged and only that locale is dropped. The loop goes on
            // with the remaining elements.
            CustomLogger.LogException (e);
          }
      }
    }

    // If AllTree is empty, or no course has any locale elements, the returned collection is empty.
    return menuLocales;
  }
}
