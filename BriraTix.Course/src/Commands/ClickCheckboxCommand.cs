/*
 * Handles a click on a single course checkbox or on a learning-plan parent checkbox. A parent
 * click either hands off to the learning-plan child selector, when an enrolled parent has more
 * than one child, or is mapped onto its first unfiltered child course, which takes the parent's
 * state. The course is then enrolled or removed through commands resolved from the container, and
 * the CourseCheckUncheckMethods helper updates parent check states.
 */
using System;
using Prism.Ioc;
using BriraTix.Course.Model;
using BriraTix.Core.Interface;
using System.Linq;

namespace BriraTix.Course.Commands
{
    public class ClickCheckboxCommand : IClickCheckboxCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IEnrollCourseCommand _enrollCourseCommand;
        private readonly CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;
        private readonly IRemoveEnrolledCourseCommand _removeEnrolledCourseCommand;
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseViewModel _viewModel;

        /// <summary>
        /// All collaborators except the view model are resolved from the container here, so those
        /// registrations must exist before construction.
        /// </summary>
        public ClickCheckboxCommand(IContainerProvider containerProvider, ICourseViewModel vm)
        {
            _containerProvider = containerProvider;
            _viewModel = vm;

            _removeEnrolledCourseCommand = _removeEnrolledCourseCommand = _containerProvider.Resolve<IRemoveEnrolledCourseCommand>();
            _enrollCourseCommand = _enrollCourseCommand = _containerProvider.Resolve<IEnrollCourseCommand>();
            _objCourseCheckorUncheckMethods = new CourseCheckUncheckMethods();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                IMenuCourseItem mci = param as IMenuCourseItem;
                IMenuParentItem mpi = param as IMenuParentItem;
                
                // Any parameter that is neither a course nor a parent item is ignored.
                if (mci == null && mpi == null)
                    return;

                bool isParent = mpi != null;

                if (isParent)
                {
                    // An enrolled parent with 2 or more children lets the user pick through the
                    // child selector; with exactly 1 child it falls through and enrolls that child
                    // directly.
                    if (mpi.ParentEnrolled && (mpi.ChildrenCount > 1))
                    {
                        _containerProvider.Resolve<ILpChildSelectorCommand>().Execute(mpi);
                        return;
                    }

                    // First throws when every child is filtered; the exception is caught and
                    // logged below before anything has been changed.
                    mci = mpi.ChildrenCourses.First(x => x.CourseFiltered == false);
                    mci.CourseEnrolled = mpi.ParentEnrolled;

                    if (!mci.ParentTreeNode.Contains(mpi.TreeItem))
                        mci.ParentTreeNode.Add(mpi.TreeItem);
                }

                _objCourseCheckorUncheckMethods.UpdateLearningPlanParents(_viewModel);
                // A single course click always drops any named playlist selection.
                _viewModel.PlaylistName = "UNTITLED";

                // For a parent click, this reads the state just copied from the parent.
                if (mci.CourseEnrolled)
                {
                    _enrollCourseCommand.Execute(mci);
                    _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(mci, true, true, _viewModel);
                }
                else
                {
                    // Unchecking a parent removes all of its children, filtered or not, not only
                    // the one chosen above.
                    if (isParent)
                    {
                        foreach (var mc2 in mpi.ChildrenCourses)
                            _removeEnrolledCourseCommand.Execute(mc2);
                    }
                    else
                        _removeEnrolledCourseCommand.Execute(mci);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
