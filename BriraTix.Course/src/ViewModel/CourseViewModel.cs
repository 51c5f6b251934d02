/*
 * Backs the course library screen with lists it does not own: every tree and course list is
 * fetched by name from the container on each read rather than kept in a field, so it always works
 * on whatever instance is registered under that name. Only the learning plan trees belong to this
 * object; they are built on first read and rebuilt whenever the shared learning plans change.
 * Changing the search text or the chosen locale reapplies one filter to the default view of the
 * all-courses list and of each category and playlist node's courses, then recomputes the category
 * ticks. The duration totals are running sums that UpdateDuration moves with "+" and "-".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Alchemy.Player.Domain;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Course.ViewModel
{
    /// <summary>
    /// The course library screen: the all, category, learning plan and playlist trees, the
    /// enrolled courses with their duration range, the search box and the locale filter. Every
    /// list is the one registered in the container, so the commands and this screen share them.
    /// </summary>
    public class CourseViewModel : ObservableObject, ICourseViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _msgFile;
        private ObservableCollection<object> _learningPlanTrees;
        private IMenuCourseItem _courseSelected;
        private IMenuCourseItem _enrolledCourseSelected;
        /// <summary>
        /// -1 means no enrolled course is selected yet.
        /// </summary>
        private int _enrolledIndexSelected = -1;
        private string _localeSelected;
        /// <summary>
        /// Starts as a live query over the shared locale list and is replaced by a fixed copy once
        /// InitLocaleFilterBox runs.
        /// </summary>
        private IEnumerable<string> _menuLocales;
        private string _playlistName = "";
        /// <summary>
        /// Starts empty, which the course filter treats as no search.
        /// </summary>
        private string _searchText = "";
        /// <summary>
        /// Running totals that UpdateDuration adds to and takes from; they are never recomputed
        /// from the enrolled list here, so each course added with "+" must be taken off with "-"
        /// when it leaves.
        /// </summary>
        private TimeSpan _totalTimeMin;
        private TimeSpan _totalTimeMax;
        private ITreeItem _treeItemSelected;
        private TreeViewItem _treeViewItemSelected;
        private bool _treeViewAllIsExpanded;
        private bool _treeViewCatIsExpanded;
        private bool _treeViewPlaylistIsExpanded;
        private bool _isAllPlaybookCourses;
        private string _msg;
        private string _dragDropTooltipText;
        private BitmapImage _dragDropIconSmall;

        public CourseViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            // Resolved once; it supplies the drag tooltip text.
            _msgFile = Resolve<IMessages>(_containerProvider);
            // The locale list is filled by the tree builder after this view model exists.
            _menuLocales = LocalesList.Select(p => p.Value);
            // The learning plans are refilled in place on every reload, and the tree follows.
            _containerProvider.Resolve<ObservableCollection<LearningPlan>>("LearningPlansCollection").CollectionChanged +=
                (s, e) => BuildLearningPlanTrees();
            // The list raises its own change events, but this also tells bindings to the
            // EnrolledCourses property about each add, remove or move, so anything computed from
            // the property is read again.
            EnrolledCourses.CollectionChanged += (s, e) => RaisePropertyChanged("EnrolledCourses");
        }

        public IContainerProvider ContainerProvider => _containerProvider;

        #region Lists

        /// <summary>
        /// Resolved on every read, so the binding and RefreshCourseViews see whatever list is
        /// registered as "AllTree".
        /// </summary>
        public ObservableCollection<IMenuCourseItem> AllCourses => _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree");

        public ObservableCollection<object> CategoryTrees => _containerProvider.Resolve<ObservableCollection<object>>("CategoryTree");

        public ObservableCollection<object> PlaylistTrees => _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");

        public ObservableCollection<IMenuCourseItem> EnrolledCourses => _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

        public ObservableCollection<object> LearningPlanTrees
        {
            get
            {
                // Built only on first read; until then BuildLearningPlanTrees returns at once, so
                // learning plan changes before the screen asks for this list cost no rebuild.
                if (_learningPlanTrees == null)
                {
                    _learningPlanTrees = new ObservableCollection<object>();
                    BuildLearningPlanTrees();
                }

                return _learningPlanTrees;
            }
        }

        private ObservableCollection<KeyValuePair<string, string>> LocalesList =>
            _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("MenuLocalesList");

        private void BuildLearningPlanTrees()
        {
            if (_learningPlanTrees == null)
            {
                return;
            }

            // The builder turns the course menu, the learning plans and the Parent collection into
            // fresh tree nodes.
            var trees = _containerProvider.Resolve<IMenuTreeBuilding>("TreeBuilding").CreateLearningPlanTreeCollection(
                _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("MenuCourseList"),
                _containerProvider.Resolve<ObservableCollection<LearningPlan>>("LearningPlansCollection"),
                _containerProvider.Resolve<ObservableCollection<Parent>>("ParentsCollection"));
            // The same collection is cleared and refilled rather than replaced, so bindings
            // holding it keep working without a property change; each learning plan change event
            // rebuilds every tree from scratch.
            _learningPlanTrees.Clear();
            foreach (var tree in trees)
            {
                _learningPlanTrees.Add(tree);
            }
        }

        #endregion

        #region Selection and state

        public IMenuCourseItem CourseSelected
        {
            get => _courseSelected;
            // Like the other setters here, it raises a change even when the same value is set
            // again.
            set { _courseSelected = value; RaisePropertyChanged("CourseSelected"); }
        }

        public IMenuCourseItem EnrolledCourseSelected
        {
            get => _enrolledCourseSelected;
            set { _enrolledCourseSelected = value; RaisePropertyChanged("EnrolledCourseSelected"); }
        }

        public int EnrolledIndexSelected
        {
            get => _enrolledIndexSelected;
            set { _enrolledIndexSelected = value; RaisePropertyChanged("EnrolledIndexSelected"); }
        }

        public ITreeItem TreeItemSelected
        {
            get => _treeItemSelected;
            set { _treeItemSelected = value; RaisePropertyChanged("TreeItemSelected"); }
        }

        /// <summary>
        /// Holds the WPF tree container itself, not the data item inside it.
        /// </summary>
        public TreeViewItem TreeViewItemSelected
        {
            get => _treeViewItemSelected;
            set { _treeViewItemSelected = value; RaisePropertyChanged("TreeViewItemSelected"); }
        }

        public bool TreeViewAllIsExpanded
        {
            get => _treeViewAllIsExpanded;
            set { _treeViewAllIsExpanded = value; RaisePropertyChanged("TreeViewAllIsExpanded"); }
        }

        public bool TreeViewCatIsExpanded
        {
            get => _treeViewCatIsExpanded;
            set { _treeViewCatIsExpanded = value; RaisePropertyChanged("TreeViewCatIsExpanded"); }
        }

        public bool TreeViewPlaylistIsExpanded
        {
            get => _treeViewPlaylistIsExpanded;
            set { _treeViewPlaylistIsExpanded = value; RaisePropertyChanged("TreeViewPlaylistIsExpanded"); }
        }

        public string PlaylistName
        {
            get => _playlistName;
            set { _playlistName = value; RaisePropertyChanged("PlaylistName"); }
        }

        public bool IsAllPlaybookCourses
        {
            get => _isAllPlaybookCourses;
            set { _isAllPlaybookCourses = value; RaisePropertyChanged("IsAllPlaybookCourses"); }
        }

        public string Msgs
        {
            get => _msg;
            set { _msg = value; RaisePropertyChanged("Msgs"); }
        }

        /// <summary>
        /// Fixed text, not looked up in the message file as the drag tooltip is.
        /// </summary>
        public string TabHeaderText => "Courses";

        public string NextButtonText => "Go to Users";

        public string DragDropTooltipText
        {
            // Read from the message file on first use and kept; setting null makes the next read
            // load it again.
            get => _dragDropTooltipText ??= _msgFile.getMessage("DragToReorder");
            set { _dragDropTooltipText = value; RaisePropertyChanged("DragDropTooltipText"); }
        }

        public BitmapImage DragDropIconSmall
        {
            // The image is a resource of the BriraTix.Shell assembly, so that assembly must be
            // loadable when the icon is first read.
            get => _dragDropIconSmall ??= new BitmapImage(new Uri("/BriraTix.Shell;component/Images/Icons-24/ic-drag-indicator-g.png", UriKind.Relative));
            set { _dragDropIconSmall = value; RaisePropertyChanged("DragDropIconSmall"); }
        }

        public void RaiseNotification(string message)
        {
            // Messages reach the screen through Msgs, which it binds to.
            Msgs = message;
        }

        #endregion

        #region Duration

        public TimeSpan TotalTimeMin
        {
            get => _totalTimeMin;
            set { _totalTimeMin = value; RaisePropertyChanged("TotalTimeMin"); }
        }

        public TimeSpan TotalTimeMax
        {
            get => _totalTimeMax;
            set { _totalTimeMax = value; RaisePropertyChanged("TotalTimeMax"); }
        }

        /// <summary>
        /// A course lasts between the shortest and the longest of its locale durations; "+" adds
        /// that range to the totals and "-" takes it off. Durations that do not parse count as zero.
        /// </summary>
        public void UpdateDuration(IDictionary<string, string> durationTime, string operation)
        {
            // A null or empty map leaves both totals unchanged; without this guard Min and Max
            // would throw on an empty list.
            if (durationTime == null || durationTime.Count == 0)
            {
                return;
            }

            // For two locales whose durations parse to 20 and 35 minutes, "+" adds 20 to the
            // minimum and 35 to the maximum; if one value fails to parse it counts as zero and
            // pulls the minimum down to zero.
            var durations = durationTime.Values
                .Select(d => TimeFormatHelper.TryParseDuration(d, out var time) ? time : TimeSpan.Zero)
                .ToList();
            // Any operation other than "-", null included, adds.
            var sign = operation == "-" ? -1 : 1;
            // Multiplying by -1 turns the same range into a subtraction, so "-" with the same map
            // undoes a "+".
            TotalTimeMin += sign * durations.Min();
            TotalTimeMax += sign * durations.Max();
        }

        #endregion

        #region Search and locale filter

        public IEnumerable<string> MenuLocales
        {
            get => _menuLocales;
            set { _menuLocales = value; RaisePropertyChanged("MenuLocales"); }
        }

        /// <summary>
        /// The display name of the chosen locale; null shows every course.
        /// </summary>
        public string LocaleSelected
        {
            get => _localeSelected;
            set
            {
                _localeSelected = value;
                RaisePropertyChanged("LocaleSelected");
                // Each change reapplies the filters and retallies the category ticks.
                RefreshCourseViews();
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                RaisePropertyChanged("SearchText");
                RefreshCourseViews();
            }
        }

        /// <summary>
        /// True when the course offers the chosen locale; it also marks the course filtered or not,
        /// which the learning plan child choice reads.
        /// </summary>
        public bool LocaleFilter(object sender)
        {
            // Tree nodes and any other non-course items always pass and are not marked.
            if (sender is not IMenuCourseItem course)
            {
                return true;
            }

            var visible = true;
            // Null or empty shows every course and clears its filtered mark.
            if (!string.IsNullOrEmpty(LocaleSelected))
            {
                // The box holds display names, so the key is found by value; a name with no entry
                // yields a default pair whose Key is null, and the name itself is then used as the
                // key.
                var localeKey = LocalesList.FirstOrDefault(p => p.Value == LocaleSelected).Key ?? LocaleSelected;
                // A course with no locale list is hidden whenever a locale is chosen.
                visible = course.CourseLocales != null &&
                          course.CourseLocales.OfType<XElement>().Any(l => string.Equals(l.Value, localeKey, StringComparison.InvariantCultureIgnoreCase));
            }

            // Written on every call, so the mark reflects the latest check from whichever list ran
            // it; the search text never sets it.
            course.CourseFiltered = !visible;
            return visible;
        }

        private bool CourseFilter(object item)
        {
            var visible = LocaleFilter(item);
            // The search narrows only courses that already passed the locale check.
            if (visible && !string.IsNullOrEmpty(SearchText) && item is IMenuCourseItem course)
            {
                // Substring match, ignoring case in the current culture: "fork" finds "Forklift
                // Basics"; a null name gives null, and null >= 0 is false, so nameless courses are
                // hidden while a search is active.
                visible = course.CourseName?.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }

            return visible;
        }

        public void ResetSearchBox()
        {
            // Goes through the setter, so the views refresh as well.
            SearchText = "";
        }

        /// <summary>
        /// Fills the locale box from the menu locales and puts the filter on the course lists the
        /// screen shows.
        /// </summary>
        public void InitLocaleFilterBox()
        {
            // Copied to a list, replacing the live query the constructor set, so later changes to
            // the locale list show only after another call.
            MenuLocales = LocalesList.Select(p => p.Value).ToList();
            // The constructor sets no filter; filtering starts here, which CourseView calls right
            // after binding.
            RefreshCourseViews();
        }

        private void RefreshCourseViews()
        {
            // Only the all list and the course lists of category and playlist nodes are filtered;
            // the enrolled list and the learning plan trees always show every course.
            var lists = new List<System.Collections.IEnumerable> { AllCourses };
            lists.AddRange(CategoryTrees.OfType<ITreeItem>().Select(t => t.MenuCourseItems));
            lists.AddRange(PlaylistTrees.OfType<ITreeItem>().Select(t => t.MenuCourseItems));
            foreach (var list in lists)
            {
                // WPF keeps one default view per collection, so its Filter applies to every
                // control bound directly to that collection; setting it again each time is
                // harmless, and Refresh reruns it over the items.
                var view = CollectionViewSource.GetDefaultView(list);
                view.Filter = CourseFilter;
                view.Refresh();
            }

            UpdateCategoryCheckboxes();
        }

        /// <summary>
        /// A category is ticked when it shows at least one enabled course and every one it shows
        /// is enrolled.
        /// </summary>
        public void UpdateCategoryCheckboxes()
        {
            foreach (var category in CategoryTrees.OfType<ITreeItem>())
            {
                // Only enabled courses passing the locale filter count; the search text is
                // ignored. Three enabled courses, two in the chosen locale and both enrolled, tick
                // the category; one showing none stays unticked, since All alone would be true on
                // an empty list.
                var shown = category.MenuCourseItems.Where(c => c.CourseEnabled && LocaleFilter(c)).ToList();
                category.LibraryEnrolled = shown.Any() && shown.All(c => c.CourseEnrolled);
            }
        }

        public void ExpandTrees()
        {
            // The learning plan tree has no expand flag here and is left as it is.
            TreeViewAllIsExpanded = true;
            TreeViewCatIsExpanded = true;
            TreeViewPlaylistIsExpanded = true;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read asks the container for the command registered under that interface; the
        /// command logic lives in those types.
        /// </summary>
        public ICommand ClickCheckboxCommand => Resolve<IClickCheckboxCommand>(_containerProvider);
        public ICommand ClickCategoryCheckboxCommand => Resolve<IClickCategoryCheckboxCommand>(_containerProvider);
        public ICommand ClickCompanySpecificCategoryCheckboxCommand => Resolve<IClickCompanySpecificCategoryCheckboxCommand>(_containerProvider);
        public ICommand ClickRemoveEnrolledCourseCommand => Resolve<IRemoveEnrolledCourseCommand>(_containerProvider);
        public ICommand EnrollCourseCommand => Resolve<IEnrollCourseCommand>(_containerProvider);
        public ICommand MoveUpEnrolledCourseCommand => Resolve<IMoveUpEnrolledCourseCommand>(_containerProvider);
        public ICommand MoveDownEnrolledCourseCommand => Resolve<IMoveDownEnrolledCourseCommand>(_containerProvider);
        public ICommand ViewCourseInfoCommand => Resolve<IViewCourseInfoCommand>(_containerProvider);
        public ICommand SavePlaylistViewCommand => Resolve<ISavePlaylistViewCommand>(_containerProvider);
        public ICommand CopyPlaylistViewCommand => Resolve<ICopyPlaylistViewCommand>(_containerProvider);
        public ICommand RenamePlaylistViewCommand => Resolve<IRenamePlaylistViewCommand>(_containerProvider);
        public ICommand RemovePlaylistCommand => Resolve<IRemovePlaylistCommand>(_containerProvider);
        public ICommand RestoreLastPlaylistCommand => Resolve<IRestoreLastPlaylistCommand>(_containerProvider);
        public ICommand RemoveLocalFilterCommand => Resolve<IRemoveLocalFilterCommand>(_containerProvider);
        public ICommand DownloadCoursesCommand => Resolve<IDownloadCoursesCommand>(_containerProvider);
        public ICommand LmsAdminUpdateOpenLmsUrlCommand => Resolve<ILmsAdminUpdateOpenLmsUrlCommand>(_containerProvider);
        public ICommand ViewControlPanelCommand => Resolve<IViewControlPanelCommand>(_containerProvider);
        public ICommand ViewHelpCommand => Resolve<IViewHelpCommand>(_containerProvider);
        public ICommand FacilitatorLoginSignOutConfirmCommand => Resolve<IFacilitatorLoginSignOutConfirmCommand>(_containerProvider);

        #endregion
    }
}
