/*
 * Handles a click on a company-specific category node, an ITreeTop, by pushing its LibraryEnrolled
 * state down through every nested top and item. Execute first clears every item in the container's
 * "PlaylistTree" and resets PlaylistName. CheckAllTree then recurses through the node's children,
 * and CheckCourseItems enrolls or removes each item's locale-filtered courses via the enroll and
 * remove commands. Finally, parent check states are recomputed for every enabled course in the
 * container's "MenuCourseList" collection.
 */
using System;
using System.Linq;
using Prism.Ioc;
using BriraTix.Course.Model;
using BriraTix.Core.Interface;
using System.Collections.ObjectModel;
using BriraTix.Core.Infrastructure;
using System.Windows;

namespace BriraTix.Course.Commands
{
    public class ClickCompanySpecificCategoryCheckboxCommand : IClickCompanySpecificCategoryCheckboxCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IEnrollCourseCommand _enrollCourseCommand;
        private readonly CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;
        private readonly IRemoveEnrolledCourseCommand _removeEnrolledCourseCommand;
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseViewModel _viewModel;

        /// <summary>
        /// Collaborators are resolved from the container, and the helper is created per command
        /// instance.
        /// </summary>
        public ClickCompanySpecificCategoryCheckboxCommand(IContainerProvider containerProvider, ICourseViewModel vm)
        {
            try
            {
                _containerProvider = containerProvider;
                _viewModel = vm;

                _objCourseCheckorUncheckMethods = new CourseCheckUncheckMethods();
                _removeEnrolledCourseCommand = _removeEnrolledCourseCommand = _containerProvider.Resolve<IRemoveEnrolledCourseCommand>();
                _enrollCourseCommand = _enrollCourseCommand = _containerProvider.Resolve<IEnrollCourseCommand>();
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                BriraTix.Core.Infrastructure.WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }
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
                // Clears every playlist selection before the category's state is applied.
                foreach (var obj in _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"))
                    if (obj is ITreeItem)
                        (obj as ITreeItem).LibraryEnrolled = false;

                _viewModel.PlaylistName = "UNTITLED";

                // CheckCourseItems may overwrite this name with a visible item's name or with "".
                CheckAllTree(param);

                var mcl = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("MenuCourseList");
                // A missing course list stops here, after the enrollment changes have already been
                // made.
                if (mcl == null)
                    return;

                var t = param as ITreeTop;
                
                foreach (IMenuCourseItem mci in mcl.Where(p => Convert.ToBoolean(p.CourseEnabled)))
                {
                    // Unlike the per-category command, no LocaleFilter test is applied here; the
                    // category flag is false when param is not an ITreeTop.
                    _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(mci, mci.CourseEnrolled, (t != null) && t.LibraryEnrolled, _viewModel);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Recursive: each nested top first takes its parent's LibraryEnrolled value and then
        /// passes it on to its own children, so the whole subtree ends with the clicked top's
        /// state; a param that is not an ITreeTop does nothing.
        /// </summary>
        public void CheckAllTree(object param)
        {
            try
            {
                ITreeTop selcetedCategoryTop = param as ITreeTop;

                if (selcetedCategoryTop == null)
                    return;

                foreach (var obj in selcetedCategoryTop.TreeItems)
                {
                    if (obj is ITreeItem)
                        CheckCourseItems(obj, selcetedCategoryTop);
                    else if (obj is ITreeTop)
                    {
                        var itemAsTop = obj as ITreeTop;
                        itemAsTop.LibraryEnrolled = selcetedCategoryTop.LibraryEnrolled;

                        CheckAllTree(itemAsTop);
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Copies the top's check state to one item; for non-"HIDDEN" items PlaylistName is
        /// overwritten, so after the walk it reflects the last such item visited. Checked items
        /// enroll every course passing LocaleFilter, and unchecked items remove only enrolled
        /// courses that pass it.
        /// </summary>
        public void CheckCourseItems(object treeitem, ITreeTop selcetedCategoryTop)
        {
            try
            {
                var treeItem = treeitem as ITreeItem;
                if (treeItem == null) return;

                treeItem.LibraryEnrolled = selcetedCategoryTop.LibraryEnrolled;
                if (treeItem.IsPlaylist.ToUpper() != "HIDDEN")
                {
                    if (treeItem.LibraryEnrolled)
                    {
                        _viewModel.PlaylistName = treeItem.ItemName;
                    }
                    else
                    {
                        _viewModel.PlaylistName = !_viewModel.EnrolledCourses.Any() ? "" : "UNTITLED";
                    }
                }

                foreach (var c in treeItem.MenuCourseItems)
                {
                    if (treeItem.LibraryEnrolled)
                    {
                        if (_viewModel.LocaleFilter(c))
                            _enrollCourseCommand.Execute(c);
                    }
                    else
                    {
                        if (c.CourseEnrolled && _viewModel.LocaleFilter(c))
                            _removeEnrolledCourseCommand.Execute(c);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are caught per item, so one failing item does not stop CheckAllTree from
                // visiting its siblings.
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
