/*
 * Declares the view model contract for the course browsing screen. It covers bindable collections
 * of all and enrolled courses, the category, learning plan and playlist trees, selection state,
 * search and locale filtering, drag-and-drop hints and the commands the view binds to. The
 * contract is tied to WPF and Prism, exposing a TreeViewItem, a BitmapImage and a Prism container
 * provider directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface ICourseViewModel
    {
        ObservableCollection<IMenuCourseItem> AllCourses { get; }
        /// <summary>
        /// The tree collections are typed as object, so one collection can hold tree nodes of
        /// different types.
        /// </summary>
        ObservableCollection<object> CategoryTrees { get; }
        ObservableCollection<object> LearningPlanTrees { get; }
        ICommand ClickCheckboxCommand { get; }
        ICommand ClickRemoveEnrolledCourseCommand { get; }
        /// <summary>
        /// All courses and enrolled courses each keep their own selected item, and the enrolled
        /// side also has an index.
        /// </summary>
        IMenuCourseItem CourseSelected { get; set; }
        ICommand DownloadCoursesCommand { get; }
        ICommand LmsAdminUpdateOpenLmsUrlCommand { get; }
        ICommand EnrollCourseCommand { get; }
        ObservableCollection<IMenuCourseItem> EnrolledCourses { get; }
        IMenuCourseItem EnrolledCourseSelected { get; set; }
        int EnrolledIndexSelected { get; set; }
        string LocaleSelected { get; set; }
        IEnumerable<string> MenuLocales { get; set; }
        string NextButtonText { get; }
        string PlaylistName { get; set; }
        ObservableCollection<object> PlaylistTrees { get; }
        string SearchText { get; set; }
        string TabHeaderText { get; }
        /// <summary>
        /// TotalTimeMin and TotalTimeMax are TimeSpan values, while UpdateDuration takes durations
        /// as string pairs plus an operation name.
        /// </summary>
        TimeSpan TotalTimeMin { get; set; }
        TimeSpan TotalTimeMax { get; set; }
        ITreeItem TreeItemSelected { get; set; }
        bool TreeViewAllIsExpanded { get; set; }
        bool TreeViewCatIsExpanded { get; set; }
        TreeViewItem TreeViewItemSelected { get; set; }
        bool TreeViewPlaylistIsExpanded { get; set; }
        IContainerProvider ContainerProvider { get; }
        ICommand ViewControlPanelCommand { get; }
        ICommand ViewCourseInfoCommand { get; }
        ICommand ViewHelpCommand { get; }
        ICommand FacilitatorLoginSignOutConfirmCommand { get; }
        string Msgs { get; set; }
        /// <summary>
        /// LocaleFilter takes an object and returns a bool, which is the same shape as a WPF
        /// collection view filter predicate.
        /// </summary>
        bool LocaleFilter(object sender);
        void ResetSearchBox();
        void UpdateDuration(IDictionary<string, string> durationTime, string operation);
        bool IsAllPlaybookCourses { get; set; }
        void RaiseNotification(string message);
        void UpdateCategoryCheckboxes();
        string DragDropTooltipText { get; set; }
        BitmapImage DragDropIconSmall { get; set; }
        void InitLocaleFilterBox();
        void ExpandTrees();
    }
}
