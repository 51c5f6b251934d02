/*
 * Unenrolls one course or a list of courses and removes them from the container's
 * "CoursesEnrolledList" collection. For each course it subtracts the duration, clears it from
 * "SelectedItems" and updates the learning-plan parent check states through
 * CourseCheckUncheckMethods. Afterwards it recomputes IsAllPlaybookCourses. If CourseView is the
 * active main view, it reselects an enrolled item near the position of the first removed course.
 */
namespace BriraTix.Course.Commands;

using Core.Interface;
using Prism.Ioc;
using System.Collections.ObjectModel;
using CM = Model;
using Prism.Regions;
using View;
using Core.Infrastructure;

/// <summary>
/// Defines the <see cref="RemoveEnrolledCourseCommand" />
/// </summary>
public class RemoveEnrolledCourseCommand : IRemoveEnrolledCourseCommand
{
    /// <summary>
    /// Defines the _courseViewModel
    /// </summary>
    private readonly ICourseViewModel _courseViewModel;

    /// <summary>
    /// Defines the ObjCourseCheckorUncheckMethods
    /// </summary>
    private readonly CM.CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;

    /// <summary>
    /// Defines the _customLogger
    /// </summary>
    private readonly ICustomLogger _customLogger;

    /// <summary>
    /// Defines the _containerProvider
    /// </summary>
    private readonly IContainerProvider _containerProvider;


    /// <summary>
    /// Defines the _regionManager
    /// </summary>
    private readonly IRegionManager _regionManager;

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoveEnrolledCourseCommand"/> class.
    /// </summary>
    /// <param name="containerProvider">The containerProvider<see cref="IContainerProvider"/></param>
    /// <param name="viewmodel">The viewmodel<see cref="ICourseViewModel"/></param>
    /// <param name="rm">The rm<see cref="IRegionManager"/></param>
    public RemoveEnrolledCourseCommand(IContainerProvider containerProvider,
        ICourseViewModel viewmodel, IRegionManager rm)
    {
        try
        {
            _containerProvider = containerProvider;
            _courseViewModel = viewmodel;
            _objCourseCheckorUncheckMethods = new CM.CourseCheckUncheckMethods();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _regionManager = rm;
        }
        catch (Exception ex)
        {
            WPFMessageBox.Show(ex.Message, "Error",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// The CanExecute
    /// </summary>
    /// <param name="parameter">The parameter<see cref="object"/></param>
    /// <returns>The <see cref="bool"/></returns>
    public bool CanExecute(object? parameter) => true;

    /// <summary>
    /// Defines the CanExecuteChanged
    /// </summary>
    public event EventHandler? CanExecuteChanged;

    /// <summary>
    /// The Execute
    /// </summary>
    /// <param name="course">The course<see cref="object"/></param>
    public void Execute(object? course)
    {
        try
        {
            if (course == null)
            {
                // A null parameter changes nothing.
                return;
            }

            int previoustIndex = 0;
            var lstCourseEnrolled = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

            List<IMenuCourseItem> lstRemoveEnrolledCourse = new();
            try
            {
                // A parameter that is an IList is read as a list of courses. Any other object
                // makes the cast throw, and the catch treats it as a single course.
                lstRemoveEnrolledCourse.AddRange(from IMenuCourseItem removeCourse in (System.Collections.IList)course select removeCourse);
            }
            catch (Exception)
            {
                lstRemoveEnrolledCourse.Add(course as IMenuCourseItem);
            }
            if (lstRemoveEnrolledCourse.Count > 0)
            {
                // Remembered for reselection at the end; IndexOf gives -1 when the first course is
                // not in the enrolled list.
                previoustIndex = lstCourseEnrolled.IndexOf(lstRemoveEnrolledCourse.First());
            }
            while (lstRemoveEnrolledCourse.Count > 0)
            {
                IMenuCourseItem enrolledCourse = lstRemoveEnrolledCourse.First();
                enrolledCourse.CourseEnrolled = false;
                if (lstCourseEnrolled.Any(p => p.CourseId == enrolledCourse.CourseId))
                {
                    // Duration is subtracted only while a course with this CourseId is still
                    // enrolled, so repeat passes over the same item do not subtract it again.
                    _courseViewModel.UpdateDuration(enrolledCourse.CourseDuration, "-");
                }

                lstCourseEnrolled.Remove(enrolledCourse);

                var selectedItems = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("SelectedItems");

                // A course still in SelectedItems is only removed from there, so the next pass
                // handles the same course again. That pass finds it gone from SelectedItems and
                // drops it from the work list, which ends the loop for that course.
                if (selectedItems.Contains(enrolledCourse))
                {
                    selectedItems.Remove(enrolledCourse);
                }
                else
                {
                    lstRemoveEnrolledCourse.Remove(enrolledCourse);
                }
                _objCourseCheckorUncheckMethods.UpdateLearningPlanParents(_courseViewModel);
                // Both state flags receive CourseEnrolled, which is now false.
                _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(enrolledCourse, enrolledCourse.CourseEnrolled, enrolledCourse.CourseEnrolled, _courseViewModel);
            }

            ObservableCollection<IMenuCourseItem> uclCollection = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

            // True only when at least one course remains and every remaining course has CourseType
            // "SCB"; an empty list gives false.
            _courseViewModel.IsAllPlaybookCourses = uclCollection.Any() && uclCollection.All(x => x.CourseType == "SCB");

            if (_regionManager.Regions.ContainsRegionWithName("MainContentRegionName"))
            {
                IViewsCollection? mainContentCollection = _regionManager.Regions["MainContentRegionName"].ActiveViews;

                // Reselection applies only when the first active main view is a CourseView;
                // otherwise the method stops here.
                if (!mainContentCollection.Any() || !mainContentCollection.ToList()[0].ToString().Contains("CourseView"))
                    return;

                if (mainContentCollection.ToList()[0] is not CourseView courseView)
                    return;

                // Refreshed so that Items.Count reflects the removals before an index is chosen.
                courseView.EnrolledListView.Items.Refresh();
                if (courseView.EnrolledListView.Items.Count <= 0)
                    return;

                // Example: with 5 items left and previoustIndex 2, 5 >= 3, so index 2 is selected.
                // After removing the last of 5 (index 4), 4 >= 5 fails and index 0 is selected.
                // With previoustIndex -1, -1 is assigned, which leaves nothing selected.
                courseView.EnrolledListView.SelectedIndex = courseView.EnrolledListView.Items.Count >= previoustIndex + 1 ? previoustIndex : 0;
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and not rethrown, so courses handled before the failure stay
            // removed.
            _customLogger.LogExceptionMessage(ex);
        }
    }
}
