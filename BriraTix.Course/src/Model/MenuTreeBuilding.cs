/*
 * Builds the course menu trees (all courses, categories, playlists and learning plans) and fills
 * shared observable collections that the container hands out by name, such as "AllTree",
 * "CategoryTree", "PlaylistTree", "LearningPlansCollection" and "MenuLocalesList". A full reload
 * clears those collections, rebuilds each tree from the library menu items, and then refreshes the
 * enrolled list, locale names, parents and learning plans on the UI dispatcher thread. After a
 * single course download, a targeted update swaps the new item into the existing trees in place
 * instead of rebuilding them. While building, it decides per course type whether each course is
 * enabled by checking the repository, the media folder, the module folder or a zip file. Menu
 * items record the category and playlist nodes they belong to in their ParentTreeNode list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.RestApi.Models;
using LearningPlan = Alchemy.Player.Domain.LearningPlan;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Course.View;
using BriraTix.Course.ViewModel;
using Prism.Ioc;

namespace BriraTix.Course.Model
{
    /// <summary>
    /// Every shared collection is resolved from the container on each use, so this class holds no
    /// tree state of its own and all views that bind the same named collection see its changes.
    /// </summary>
    public class MenuTreeBuilding : IMenuTreeBuilding
    {
        private readonly ICustomLogger _customLogger;
        private readonly string _entityConnection;
        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseRepository _courseRepository;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IQuatetroRegistry _sisReg;

        /// <summary>
        /// Resolves the logger, course repository, configuration, message file and registry once
        /// and keeps them for every later call. If any resolution throws, the exception is logged
        /// and the fields resolved after that point stay null.
        /// </summary>
        public MenuTreeBuilding(string dbConnectionStringOs, IContainerProvider containerProvider)
        {
            try
            {
                _entityConnection = dbConnectionStringOs;
                _containerProvider = containerProvider;
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
                _courseRepository = _containerProvider.Resolve<ICourseRepository>();
                _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
                _msgFile = _containerProvider.Resolve<IMessages>();
                _sisReg = _containerProvider.Resolve<IQuatetroRegistry>();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Folder in which company, playbook and creator course files are looked up. It must be set
        /// before the category tree is built, because the file checks combine it with file names.
        /// </summary>
        public string ClientMediaLocation { get; set; }

        /// <summary>
        /// Locale passed to the message file when the display names of course locales are looked
        /// up.
        /// </summary>
        public string Locale { get; set; }

        /// <summary>
        /// Full rebuild. When called off the UI thread it re-enters itself through a synchronous
        /// Dispatcher.Invoke, because the collections it changes are bound to WPF controls.
        /// </summary>
        public void ReloadCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                // Empties AllTree and PlaylistTree and reloads the stored playlists before the
                // trees are rebuilt. CategoryTree is cleared later, inside LoadCategoryData.
                ClearAllCourseCollections();

                LoadPlaylistData(libraryMenuItems);
                LoadCategoryData(libraryMenuItems);
                // AllTree must be filled before GetMenuLocales runs, because the locale list is
                // read from AllTree.
                LoadAllTreeData(libraryMenuItems);

                ClearCoursesEnrolledList();
                GetMenuLocales();

                RefreshParents();
                RefreshLearningPlans();
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() => ReloadCourseMenuTrees(libraryMenuItems)));
            }
        }

        /// <summary>
        /// Clears the enrolled list and resets both total times only when no enrolled course shows
        /// real progress. Progress of -1 or 0 counts as none, so a list with one course at 25 is
        /// left untouched.
        /// </summary>
        private void ClearCoursesEnrolledList()
        {
            if (!_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Any(
                c => c.Progress != -1 && c.Progress != 0))
            {
                _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Clear();
                _containerProvider.Resolve<ICourseViewModel>().TotalTimeMin = new TimeSpan(0, 0, 0);
                _containerProvider.Resolve<ICourseViewModel>().TotalTimeMax = new TimeSpan(0, 0, 0);
            }
        }

        private void ClearAllCourseCollections()
        {
            _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree").Clear();
            // Clears the playlist store and then loads it again, so the playlist tree is built
            // from current data.
            _containerProvider.Resolve<IPlayList>("PlaylistList").ClearPlaylists();
            _containerProvider.Resolve<IPlayList>("PlaylistList").LoadPlaylists();
            _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree").Clear();
        }

        /// <summary>
        /// The playlist store is cast with 'as' to a collection of playlists. If it is not one,
        /// null is passed, and CreatePlaylistTreeCollection catches the error and returns an empty
        /// tree.
        /// </summary>
        private void LoadPlaylistData(IEnumerable<IMenuCourseItem> libraryMenuItems)
        {
            foreach (var course in CreatePlaylistTreeCollection(libraryMenuItems,
                _containerProvider.Resolve<IPlayList>("PlaylistList") as ObservableCollection<IDbPlaylist>))
            {
                _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree").Add(course);
            }
        }

        /// <summary>
        /// Clears the category tree and refills it from the library items. Built-in courses decide
        /// how BUILTIN items are checked, and categories already in the collection are skipped.
        /// </summary>
        private void LoadCategoryData(IEnumerable<IMenuCourseItem> libraryMenuItems)
        {
            _containerProvider.Resolve<ObservableCollection<object>>("CategoryTree").Clear();
            var categoryTreeSource = CreateCategoryTreeCollection(libraryMenuItems,
                _containerProvider.Resolve<ObservableCollection<Icourse_config>>("BuiltInCourseList"));
            foreach (var category in categoryTreeSource)
            {
                if (!_containerProvider.Resolve<ObservableCollection<object>>("CategoryTree").Contains(category))
                {
                    _containerProvider.Resolve<ObservableCollection<object>>("CategoryTree").Add(category);
                }
            }
        }

        private void LoadAllTreeData(IEnumerable<IMenuCourseItem> libraryMenuItems)
        {
            foreach (var course in CreateAllTreeCollection(libraryMenuItems))
            {
                _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree").Add(course);
            }
        }

        private void RefreshParents()
        {
            var parentsMenuItemsSource = _containerProvider.Resolve<ObservableCollection<Parent>>("ParentsCollection");
            parentsMenuItemsSource.Clear();
            // Replaces the parents with a fresh read from the parent store, so removed parents do
            // not stay in the menu.
            parentsMenuItemsSource.AddRange(_containerProvider.Resolve<IDbParent>().GetParentCourses());
        }

        /// <summary>
        /// Shows only learning plans that the store reports as not expired. The collection is
        /// cleared first, so repeated calls do not pile up entries.
        /// </summary>
        private void RefreshLearningPlans()
        {
            var learningPlansMenuItemsSource =
                _containerProvider.Resolve<ObservableCollection<LearningPlan>>("LearningPlansCollection");
            learningPlansMenuItemsSource.Clear();
            learningPlansMenuItemsSource.AddRange(
                _containerProvider.Resolve<IDbLearningPlans>().GetLearningPlansNotExpired());
        }

        /// <summary>
        /// Chooses an icon key from the course type in any letter case, writes it to the course and
        /// returns it. For example, type "builtin" with CourseEnabled false gives
        /// "MissingCourseIcon", and an unknown type gives "MissingCourseIcon" whatever the enabled
        /// flag is.
        /// </summary>
        public string GetCourseIcon(IMenuCourseItem course, string courseType)
        {
            string courseIcon = string.Empty;

            switch (courseType.ToUpper())
            {
                case "CREATOR":
                case "COMPANY":
                case "SCB":
                    courseIcon = course.CourseEnabled ? "CompanyCourseIcon" : "MissingCourseIcon";
                    break;
                case "STANDALONE-TEST":
                    courseIcon = "TestIcon";
                    break;
                case "STANDALONE-EVAL":
                    courseIcon = "EvalIcon";
                    break;
                case "BUILTIN":
                    courseIcon = course.CourseEnabled ? "AlchemyCourseIcon" : "MissingCourseIcon";
                    break;
                default:
                    courseIcon = "MissingCourseIcon";
                    break;
            }

            course.CourseSvgIcon = courseIcon;
            return courseIcon;
        }


        /// <summary>
        /// Adds course related menu trees to the collection. (Run Silently)
        /// </summary>
        /// <param name="libraryMenuItems"></param>
        /// <param name="downloadedCourseId"></param>
        public void AddCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems,
            string downloadedCourseId = null)
        {
            // When no library item has the downloaded ID, or the ID is null and no item has a null
            // ID, the trees are left unchanged.
            var newMenuItem = libraryMenuItems.FirstOrDefault(x => x.CourseId == downloadedCourseId);

            if (newMenuItem != null)
            {
                UpdateAllTreeItems(newMenuItem, downloadedCourseId);
                UpdateCategoryTreeItems(newMenuItem, downloadedCourseId);
            }
        }

        /// <summary>
        /// Replaces the old AllTree entry for the downloaded course with the new item at the same
        /// index. The old entry must exist, otherwise nothing happens and the new item is not
        /// added.
        /// </summary>
        private void UpdateAllTreeItems(IMenuCourseItem newMenuItem, string downloadedCourseId)
        {
            var allTree = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree");
            var menuTreeItemRemove = allTree.FirstOrDefault(x => x.CourseId == downloadedCourseId);

            if (menuTreeItemRemove != null)
            {
                // These changes are made on the new item, which then replaces the old one. The new
                // item takes its slot at the same index, so the menu order stays the same.
                newMenuItem.CourseEnabled = true;
                // GetCourseIcon has already set CourseSvgIcon on the item, so this assignment
                // writes the same value again.
                newMenuItem.CourseSvgIcon = GetCourseIcon(newMenuItem, newMenuItem.CourseType);

                int index = allTree.IndexOf(menuTreeItemRemove);
                allTree.Remove(menuTreeItemRemove);
                allTree.Insert(index, newMenuItem);

                ((List<object>)newMenuItem.ParentTreeNode).AddRange((List<object>)menuTreeItemRemove.ParentTreeNode);
            }
        }

        /// <summary>
        /// Only the first category that holds the downloaded course ID is updated. If the course
        /// appears in more than one category, the others keep the old item.
        /// </summary>
        private void UpdateCategoryTreeItems(IMenuCourseItem newMenuItem, string downloadedCourseId)
        {
            var categoryTree = _containerProvider.Resolve<ObservableCollection<object>>("CategoryTree");

            var parentTreeItem = categoryTree.OfType<TreeItem>()
                .FirstOrDefault(x => x.MenuCourseItems.Any(y => y.CourseId == downloadedCourseId));

            if (parentTreeItem != null)
            {
                var nestedMenuCourseItem =
                    parentTreeItem.MenuCourseItems.FirstOrDefault(x => x.CourseId == downloadedCourseId);
                if (nestedMenuCourseItem != null)
                {
                    // The icon is not reset here. When AllTree also held the course,
                    // UpdateAllTreeItems has already set the icon on this same new item.
                    newMenuItem.CourseEnabled = true;

                    int index = parentTreeItem.MenuCourseItems.IndexOf(nestedMenuCourseItem);
                    parentTreeItem.MenuCourseItems.Remove(nestedMenuCourseItem);
                    parentTreeItem.MenuCourseItems.Insert(index, newMenuItem);
                }
            }
        }

        /// <summary>
        /// Entry point used after library changes. Invoke is synchronous, so the caller waits until
        /// the trees are updated. Exceptions from either path are logged rather than passed back to
        /// the caller.
        /// </summary>
        public void AddReloadCourseMenuTrees(IEnumerable<IMenuCourseItem> libraryMenuItems,
            string downloadedCourseId = null)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // A blank or missing ID means a full rebuild. Any other ID triggers an
                    // in-place update plus a refresh of the learning plans.
                    if (string.IsNullOrWhiteSpace(downloadedCourseId))
                    {
                        ReloadCourseMenuTrees(libraryMenuItems);
                    }
                    else
                    {
                        AddCourseMenuTrees(libraryMenuItems, downloadedCourseId);
                        UpdateLearningPlans();
                    }

                    // Runs after both paths so that the locale list matches the updated AllTree.
                    // On the full rebuild path the locales are therefore built twice.
                    GetMenuLocales();
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Same refresh as RefreshLearningPlans: clears the bound plan collection and refills it
        /// with the plans that have not expired.
        /// </summary>
        private void UpdateLearningPlans()
        {
            var learningPlansMenuItemsSource =
                _containerProvider.Resolve<ObservableCollection<LearningPlan>>("LearningPlansCollection");
            learningPlansMenuItemsSource.Clear();

            var learningPlans = _containerProvider.Resolve<IDbLearningPlans>().GetLearningPlansNotExpired();
            learningPlansMenuItemsSource.AddRange(learningPlans);
        }

        /// <summary>
        /// Return and create the Learning Plans tree control
        /// </summary>
        /// <param name="menuCourseList">Course List object</param>
        /// <param name="learningPlans">Collection of Learning Plans</param>
        /// <param name="parents">Collection of parents</param>
        /// <param name="filterByActiveAssignments"></param>
        /// <param name="activeCourses"></param>
        /// <returns></returns>
        public ObservableCollection<object> CreateLearningPlanTreeCollection(IEnumerable<IMenuCourseItem> menuCourseList,
            ObservableCollection<LearningPlan> learningPlans, ObservableCollection<Parent> parents,
            bool filterByActiveAssignments = false, IEnumerable<ActiveCourse> activeCourses = null)
        {
            // Builds one node per learning plan that has started and has at least one parent with
            // a usable course. Each node lists its parents, and each parent lists the enabled
            // courses it holds.
            try
            {
                var top1 = new TreeTop("learningplans");

                foreach (var learningPlan in learningPlans)
                {
                    DateTime dtStartDate;
                    // TryParse leaves DateTime.MinValue when the text is empty or invalid. Such a
                    // plan counts as started, because MinValue is earlier than the current time.
                    DateTime.TryParse(learningPlan.StartDate, out dtStartDate);

                    DateTime dtEndDate;
                    DateTime.TryParse(learningPlan.EndDate, out dtEndDate);

                    bool validLP = dtStartDate < DateTime.Now;

                    if (validLP)
                    {
                        // A blank end date stays blank, so the plan later sorts last. A non-blank
                        // end date that does not parse is formatted from DateTime.MinValue.
                        var item1 = new TreeItem(learningPlan.Name)
                        {
                            LearningPlanEndDate = string.IsNullOrWhiteSpace(learningPlan.EndDate)
                                ? string.Empty
                                : DisplayLocalizedDates.GenericDisplayDate(dtEndDate.ToString(), _sisConfig, false),
                            IsInSelfService = Convert.ToBoolean(learningPlan.Display_In_SelfService)
                        };

                        foreach (var learningPlanLearningPlanRequirement in learningPlan.LearningPlanRequirements)
                        {
                            var parent = parents.FirstOrDefault(x =>
                                x.ParentID == learningPlanLearningPlanRequirement.ParentID);

                            if (parent != null)
                            {
                                var menuCourseItemCollection = new ObservableCollection<IMenuCourseItem>();

                                foreach (var child in parent.Courses)
                                {
                                    var childCourseId = child.CourseID;

                                    // Non-company alchemy IDs lose their last six characters when
                                    // the sixth character from the end is '-'. For example,
                                    // "intro-en_US" (length 11, with '-' at index 5) becomes
                                    // "intro", while "kpi-msr-OLD" has 's' at that position and
                                    // stays as it is.
                                    if (child.Type.Equals("alchemy", StringComparison.InvariantCultureIgnoreCase) &&
                                        !Convert.ToBoolean(child.IsCompanySpecific))
                                    {
                                        // Alchemy is enqueued as regular courses
                                        // Fixes playing a course named like kpi-msr-OLD
                                        var length = child.CourseID.Length;
                                        if (
                                            child.CourseID.Length > 6 &&
                                            child.CourseID.Substring((child.CourseID.Length -  6),  1).Equals("-"))
                                        {
                                            childCourseId = child.CourseID.Substring(0, length - 6);
                                        }
                                    }
                                    else if (child.Type.Equals("scb", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // Playbooks are enqueued with locale as part of the course id
                                        childCourseId = child.CourseID.Split(':')[0];
                                    }

                                    // Only enabled menu items are matched, so a course that is
                                    // missing on disk makes no entry under its parent.
                                    var menuCourseItem = menuCourseList.FirstOrDefault(x =>
                                        x.CourseEnabled && x.CourseId == childCourseId);

                                    if (menuCourseItem != null && !menuCourseItemCollection.Contains(menuCourseItem))
                                    {
                                        // The priority is written onto the shared menu item, so
                                        // when several requirements include the same course, the
                                        // last one processed sets its priority.
                                        menuCourseItem.Priority = learningPlanLearningPlanRequirement.Priority;

                                        // Check for active assignment
                                        if (filterByActiveAssignments && activeCourses != null)
                                        {
                                            // The assignment check compares the raw
                                            // child.CourseID, not the trimmed ID. An active course
                                            // also has to list this plan among its subscriptions.
                                            var activeCourse =
                                                activeCourses.FirstOrDefault(ac => ac.course.code == child.CourseID &&
                                                                                   ac.subscription.Any(s =>
                                                                                       s.learning_plan.id ==
                                                                                       learningPlan.LearningPlanID));

                                            if (activeCourse != null)
                                            {
                                                // Course has an active assignment
                                                menuCourseItemCollection.Add(menuCourseItem);
                                            }
                                        }
                                        else
                                        {
                                            // No filtering needed
                                            menuCourseItemCollection.Add(menuCourseItem);
                                        }
                                    }
                                }

                                var parentName = parent.ParentName;
                                // Uses the first translation whose locale equals the startup
                                // locale. If there is none, the untranslated parent name is kept.
                                var translatedParents = parent.TranslatedParents.Where(translation =>
                                    translation.Locale == (_sisConfig.getConfigValue("//startup//locale"))).ToList();
                                if (translatedParents.Any())
                                {
                                    parentName = translatedParents.First().Name;
                                }

                                // A parent with no matching courses is still added, but marked
                                // disabled. It counts toward the plan only through ParentEnabled.
                                item1.MenuParentItems.Add(new MenuParentItem()
                                {
                                    ParentName = parentName,
                                    ParentEnabled = (menuCourseItemCollection.Count > 0),
                                    ChildrenCourses = new ObservableCollection<IMenuCourseItem>(
                                        menuCourseItemCollection.OrderBy(i => i.CourseName)),
                                    TreeItem = item1,
                                    Priority = learningPlanLearningPlanRequirement.Priority
                                });
                            }
                        }

                        // If any children are enabled at the "parent" level then the parent is added to the top level
                        // tree node and is treated like a category heading.
                        if (item1.MenuParentItems.Any(x => x.ParentEnabled))
                        {
                            // Parents with no priority sort after all others, because null maps to
                            // int.MaxValue. Ties are then ordered by parent name.
                            item1.MenuParentItems =
                                new ObservableCollection<IMenuParentItem>(item1.MenuParentItems
                                    .OrderBy(x => x.Priority.GetValueOrDefault(int.MaxValue))
                                    .ThenBy(x => x.ParentName));
                            item1.ParentTreeNode = top1;
                            top1.TreeItems.Add(item1);
                        }
                    }
                }

                // Sort by the LP end date, LP Name is a secondary sort
                DateTime dueDate;
                // The display end date is parsed back into a date. Plans with a blank or
                // unparsable date get DateTime.MaxValue and sort after all dated plans, with the
                // plan name breaking ties.
                var learningPlanTreeCollection = top1.TreeItems.OrderBy(x =>
                        DateTime.TryParse(((TreeItem)x).LearningPlanEndDate, out dueDate) ? dueDate : DateTime.MaxValue)
                    .ThenBy(x => ((TreeItem)x).ItemName);

                return learningPlanTreeCollection.ToObservableCollection<object>();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                // On any error, an empty collection from a fresh TreeTop is returned, so callers
                // always get a collection they can bind.
                return new TreeTop("").TreeItems;
            }
        }

        /// <summary>
        /// Return and create the Category tree control
        /// </summary>
        /// <param name="menuCourseList"></param>
        /// <param name="builtInCourseList"></param>
        /// <returns></returns>
        public ObservableCollection<object> CreateCategoryTreeCollection(IEnumerable<IMenuCourseItem> menuCourseList,
            IEnumerable<Icourse_config> builtInCourseList)
        {
            try
            {
                // The Select overwrites each input item's CourseTopName with the name translated
                // for the startup locale. Because LINQ is deferred, this happens when the foreach
                // below enumerates the groups, and it changes the caller's items.
                var categories = menuCourseList
                    .Select(course =>
                    {
                        string translatedCategory = _courseRepository.GetTranslatedCategoryByName(
                            _sisConfig.getConfigValue("//startup//locale"), course.CourseTopName);
                        course.CourseTopName = translatedCategory;
                        return course;
                    })
                    .OrderBy(c => c.CourseTopName)
                    .ThenBy(c => c.CourseName)
                    .GroupBy(c => c.CourseTopName);

                // The built-in list is turned into a list only once, since CreateCategorySubTree
                // checks it for every BUILTIN course.
                var builtInCourses = builtInCourseList as IList<Icourse_config> ?? builtInCourseList.ToList();
                var top = new TreeTop("Cats");
                // Groups come out in category-name order, and the courses inside each group come
                // out in course-name order, because the sort runs before the grouping.
                foreach (var category in categories)
                {
                    var subTree = CreateCategorySubTree(category, builtInCourses, menuCourseList);
                    top.TreeItems.Add(subTree);
                }

                return top.TreeItems;
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                return new TreeTop("").TreeItems;
            }
        }

        /// <summary>
        /// Builds one category node. It sets each course's enabled flag, and links the matching
        /// menu item to the node in both directions.
        /// </summary>
        private TreeItem CreateCategorySubTree(IGrouping<string, IMenuCourseItem> category,
            IList<Icourse_config> builtInCourses, IEnumerable<IMenuCourseItem> menuCourseList)
        {
            var categoryTreeItem = new TreeItem(category.Key);
            foreach (var course in category)
            {
                course.CourseEnabled = DetermineCourseEnabled(course, builtInCourses);
                if (!course.CourseEnabled)
                {
                    SetMissingCourseIcon(course);
                }

                // The match is found again by name, ID and duration, so when duplicates share all
                // three, the first item in the list is linked and filled with the enabled state of
                // the later one.
                var menuCourseItem = menuCourseList.FirstOrDefault(p =>
                    p.CourseName == course.CourseName &&
                    p.CourseId == course.CourseId &&
                    p.CourseDuration == course.CourseDuration);

                if (menuCourseItem != null)
                {
                    ((List<object>)menuCourseItem.ParentTreeNode).Add(categoryTreeItem);
                    categoryTreeItem.MenuCourseItems.Add(menuCourseItem);
                }
            }

            return categoryTreeItem;
        }

        /// <summary>
        /// Starts from the item's current flag. COMPANY and SCB courses can only go from enabled to
        /// disabled. BUILTIN courses are checked on disk only when they are not in the built-in
        /// list. CREATOR courses are always checked again. Any other type keeps its flag.
        /// </summary>
        private bool DetermineCourseEnabled(IMenuCourseItem course, IList<Icourse_config> builtInCourses)
        {
            var courseType = course.CourseType.ToUpper();
            var courseEnabled = course.CourseEnabled;

            switch (courseType)
            {
                case "COMPANY":
                    if (courseEnabled)
                        courseEnabled = CheckCompanyFileExist(course);
                    break;

                case "SCB":
                    if (courseEnabled)
                        courseEnabled = CheckPlaybookFileExist(course);
                    break;

                case "BUILTIN":
                    // A BUILTIN course that is in the built-in list keeps its current flag without
                    // any disk check. The IDs are compared without regard to letter case.
                    if (builtInCourses.All(p => p.Code.ToUpper() != course.CourseId.ToUpper()))
                        courseEnabled = CheckBuiltInCourseFileExist(course);
                    break;
                case "CREATOR":
                    courseEnabled = CheckCreatorFileExist(course);
                    break;
            }

            return courseEnabled;
        }

        /// <summary>
        /// Sets both the bitmap icon and the SVG key to the missing-course images. The bitmap is a
        /// relative pack URI into the shell assembly's resources.
        /// </summary>
        private void SetMissingCourseIcon(IMenuCourseItem course)
        {
            var missingIcon = new BitmapImage();
            missingIcon.BeginInit();
            missingIcon.UriSource =
                new Uri("/BriraTix.Shell;component/Images/Icons-16/missing-activity-16.png", UriKind.Relative);
            missingIcon.EndInit();
            course.CourseIcon = missingIcon;
            course.CourseSvgIcon = "MissingCourseIcon";
        }

        /// <summary>
        /// Return and create the Playlist tree control
        /// </summary>
        /// <param name="menuCourseList"></param>
        /// <param name="playlist"></param>
        /// <returns></returns>
        public ObservableCollection<object> CreatePlaylistTreeCollection(IEnumerable<IMenuCourseItem> menuCourseList,
            ObservableCollection<IDbPlaylist> playlist)
        {
            // Builds one playlist node per playlist name. Each row in the store appears to stand
            // for one course of that playlist, so rows with the same name are grouped together.
            try
            {
                var playlistGroups = playlist.GroupBy(p => p.Name).ToList();
                var top = new TreeTop("playlists");
                foreach (var playlistGroup in playlistGroups)
                {
                    // Errors are caught per group, so one broken playlist is logged and skipped
                    // while the others still load.
                    try
                    {
                        if (ShouldLoadPlaylist(playlistGroup))
                        {
                            var subTree = CreateSubTree(playlistGroup, menuCourseList);
                            top.TreeItems.Add(subTree);
                        }
                    }
                    catch (Exception exception)
                    {
                        _customLogger.LogException(exception);
                    }
                }

                return top.TreeItems;
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                return new TreeTop("").TreeItems;
            }
        }

        /// <summary>
        /// In self-service mode, the "Last Playlist" group and every group whose first row is not
        /// marked for self-service are hidden. When the mode is not "yes", every group loads.
        /// </summary>
        private bool ShouldLoadPlaylist(IGrouping<string, IDbPlaylist> playlistGroup)
        {
            // If in Self Service mode then enable only Self Service playlists
            if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_mode")
                .Equals("yes", StringComparison.InvariantCultureIgnoreCase))
            {
                // Only the first row of a group decides whether it shows in self-service mode.
                if (playlistGroup.Key == "Last Playlist" || !playlistGroup.First().IsInSelfService)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Return and create the Playlist group tree control
        /// </summary>
        /// <param name="menuCourseList"></param>
        /// <param name="playlist"></param>
        /// <returns></returns>
        public ObservableCollection<object> CreatePlaylistGroupCollection(IEnumerable<IMenuCourseItem> menuCourseList,
            ObservableCollection<IDbPlaylist> playlist)
        {
            // Like CreatePlaylistTreeCollection, but without the self-service filter. Errors in a
            // single group are written to the console instead of the logger.
            try
            {
                var playlistGroups = playlist.GroupBy(p => p.Name);
                var top = new TreeTop("playlists");
                foreach (var playlistGroup in playlistGroups)
                {
                    try
                    {
                        var subTree = CreateSubTree(playlistGroup, menuCourseList);
                        if (subTree != null)
                            top.TreeItems.Add(subTree);
                    }
                    catch (Exception)
                    {
                        Console.WriteLine("Exception when creating playlist.");
                    }
                }

                return top.TreeItems;
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                return new TreeTop("").TreeItems;
            }
        }

        /// <summary>
        /// Builds a playlist node with the group's name. IsPlaylist holds the visibility text
        /// "Visible", and the self-service flag is taken from the group's first row.
        /// </summary>
        private TreeItem CreateSubTree(IGrouping<string, IDbPlaylist> playlistGroup,
            IEnumerable<IMenuCourseItem> menuCourseList)
        {
            var playlistSubTree = new TreeItem(playlistGroup.Key)
            {
                IsPlaylist = "Visible",
                IsInSelfService = playlistGroup.First().IsInSelfService // Passing the playlist property IsInSelfService to subtree
            };

            foreach (var playlist in playlistGroup)
            {
                // Search for a course with the playlist's course code.
                var menuCourseItem = menuCourseList.FirstOrDefault(p => p.CourseId == playlist.CourseCode);

                // Playlist rows whose course code matches no menu item are left out, so a playlist
                // can end up as a node with no courses.
                if (menuCourseItem != null)
                {
                    // Adding the playlists subtree to the course menu list so we know which playlist the course is associated with.
                    ((List<object>)menuCourseItem.ParentTreeNode).Add(playlistSubTree);
                    playlistSubTree.MenuCourseItems.Add(menuCourseItem);
                }
            }

            return playlistSubTree;
        }

        /// <summary>
        /// Returns the "All" content tree control
        /// </summary>
        /// <param name="menuCourseList"></param>
        /// <returns></returns>
        public ObservableCollection<IMenuCourseItem> CreateAllTreeCollection(IEnumerable<IMenuCourseItem> menuCourseList)
        {
            // Adds each course once, judged by name, ID and duration. For example, two items with
            // the same ID but different durations both appear. If an error occurs, the courses
            // collected so far are returned.
            var menuCourseCollection = new ObservableCollection<IMenuCourseItem>();

            try
            {
                foreach (var course in menuCourseList)
                {
                    if (!CourseExists(menuCourseCollection, course))
                    {
                        menuCourseCollection.Add(course);
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }

            return menuCourseCollection;
        }

        /// <summary>
        /// Linear search, so building the tree takes time that grows with the square of the course
        /// count.
        /// </summary>
        private bool CourseExists(ObservableCollection<IMenuCourseItem> collection, IMenuCourseItem course)
        {
            return collection.Any(p =>
                p.CourseName == course.CourseName &&
                p.CourseId == course.CourseId &&
                p.CourseDuration == course.CourseDuration);
        }

        /// <summary>
        /// Any course file whose type is not "file" counts as available without a disk check. Only
        /// the "file" type has to exist in ClientMediaLocation.
        /// </summary>
        private bool IsFileTypeValid(CourseFile courseFile)
        {
            return !courseFile.Type.Equals("file", StringComparison.InvariantCultureIgnoreCase);
        }

        private bool IsFileExists(CourseFile courseFile)
        {
            return File.Exists(Path.Combine(ClientMediaLocation, courseFile.Name));
        }

        /// <summary>
        /// A company course is enabled only if the repository has a course with a file entry that
        /// passes the type or disk check. If the repository lookup throws, the course is treated as
        /// available and returns true.
        /// </summary>
        private bool CheckCompanyFileExist(IMenuCourseItem courseMenu)
        {
            try
            {
                CourseFile courseFile = _courseRepository.GetCourse(courseMenu.CourseId)?.CourseFiles;
                return courseFile != null && (IsFileTypeValid(courseFile) || IsFileExists(courseFile));
            }
            catch (Exception)
            {
                return true;
            }
        }

        private bool CheckPlaybookFileExist(IMenuCourseItem courseMenu)
        {
            try
            {
                // The repository key is the course ID, a colon, and the default locale with '-'
                // replaced by '_'. For example, ID "pb1" with locale "en-US" gives "pb1:en_US".
                string code = $"{courseMenu.CourseId}:{courseMenu.CourseDefaultLocale.Replace('-', '_')}";
                CourseFile courseFile = _courseRepository.GetCourse(code)?.CourseFiles;
                return courseFile != null && (IsFileTypeValid(courseFile) || IsFileExists(courseFile));
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// A built-in course counts as present when a folder named after its course ID exists under
        /// the registry's module location. A missing ID or any path error gives false.
        /// </summary>
        private bool CheckBuiltInCourseFileExist(IMenuCourseItem menuCourseItem)
        {
            if (menuCourseItem == null || string.IsNullOrEmpty(menuCourseItem.CourseId))
            {
                return false;
            }

            try
            {
                string folderName = menuCourseItem.CourseId;
                return Directory.Exists(Path.Combine(_sisReg.ModuleLocation, folderName));
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// A creator course needs a repository entry with a file name, and that zip in
        /// ClientMediaLocation must pass the zip validity check. Any failure, including an error
        /// thrown by the check, disables the course.
        /// </summary>
        private bool CheckCreatorFileExist(IMenuCourseItem menuCourseItem)
        {
            try
            {
                var course = _courseRepository.GetCourse(menuCourseItem.CourseId);

                if (course == null || string.IsNullOrEmpty(course.CourseFiles?.Name))
                {
                    return false;
                }

                // Construct the zip file path
                string zipFileName = course.CourseFiles.Name;
                string zipFilePath = Path.Combine(ClientMediaLocation, zipFileName);

                // Check if the zip file is valid
                var zipUtils = _containerProvider.Resolve<IZipUtils>();
                return zipUtils.CheckIfZipIsValid(zipFilePath);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Collects each distinct locale code from the courses in AllTree and looks up its display
        /// text in the current Locale. It then publishes the pairs to the shared list and the
        /// display texts to the course view model.
        /// </summary>
        private void GetMenuLocales()
        {
            var menuLocalesList = _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>(
                "MenuLocalesList");
            menuLocalesList.Clear();
            var menuLocalesSource = new ObservableCollection<KeyValuePair<string, string>>();
            foreach (var course in _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree"))
            {
                // Each locale element's text is used as the key. A code already collected is
                // skipped, so each locale appears once, in the order it is first met.
                foreach (XElement locales in course.CourseLocales)
                {
                    string localeKey = locales.Value;

                    if (!menuLocalesSource.Any(z => z.Key == localeKey))
                    {
                        try
                        {
                            string localeValue = _msgFile.GetText(localeKey, Locale);
                            menuLocalesSource.Add(new KeyValuePair<string, string>(localeKey, localeValue));
                        }
                        catch (Exception ex)
                        {
                            // If a lookup fails, the error is logged and that locale is left out
                            // of both the list and the view model.
                            _customLogger.LogException(ex);
                        }
                    }
                }
            }

            foreach (var item in menuLocalesSource)
            {
                menuLocalesList.Add(item);
            }

            // The view model gets a lazy projection of the local collection rather than the shared
            // list. The projection is enumerated when it is read, and it still holds the values
            // built in this call.
            _containerProvider.Resolve<ICourseViewModel>().MenuLocales = menuLocalesSource.Select(p => p.Value);
        }
    }
}
