/*
 * Handles a click on a category or learning-plan checkbox in the course tree by bringing the
 * clicked ITreeItem's courses into line with its LibraryEnrolled flag. Execute first unchecks the
 * other items in the container's "PlaylistTree" collection and, for a checked visible category,
 * the unused ones in "CategoryTree". It then enrolls or removes courses through the injected
 * enroll and remove commands, filtered by the view model's LocaleFilter. Afterwards the
 * CourseCheckUncheckMethods helper recomputes learning-plan, course-parent and playlist-parent
 * check states, in that order, and PlaylistName on the view model is updated. Exceptions during
 * Execute are logged and not rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Ioc;
using BriraTix.Course.Model;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using System.Windows;


namespace BriraTix.Course.Commands
{
    public class ClickCategoryCheckboxCommand : IClickCategoryCheckboxCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IEnrollCourseCommand _enrollCourseCommand;
        /// <summary>
        /// Helper owned by this command instance; its UpdateLearningPlanParents,
        /// CheckorUncheckParentsOfCourse and UpdatePlaylistParents calls rebuild parent check
        /// states after enrollment changes.
        /// </summary>
        private readonly CourseCheckUncheckMethods _objCourseCheckorUncheckMethods;
        private readonly IRemoveEnrolledCourseCommand _removeEnrolledCourseCommand;
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseViewModel _viewModel;

        /// <summary>
        /// Only stores the injected services; the tree collections are resolved from the container
        /// anew on every Execute.
        /// </summary>
        public ClickCategoryCheckboxCommand(IContainerProvider containerProvider, ICourseViewModel vm, IRemoveEnrolledCourseCommand removeEnrolledCourseCommand, IEnrollCourseCommand enrollCourseCommand, ICustomLogger customLogger)
        {
            try
            {
                _containerProvider = containerProvider;
                _viewModel = vm;

                _objCourseCheckorUncheckMethods = new CourseCheckUncheckMethods();
                _removeEnrolledCourseCommand = removeEnrolledCourseCommand;
                _enrollCourseCommand = enrollCourseCommand;
                _customLogger = customLogger;
            }
            catch (Exception ex)
            {
                BriraTix.Core.Infrastructure.WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Always executable; CanExecuteChanged is never raised.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // Only tree items are handled; any other parameter makes Execute a no-op.
                if (param is ITreeItem)
                {
                    bool selectedIsPlaylist = false;

                    ITreeItem mti = param as ITreeItem;

                    // An item whose direct parent is the top node named "learningplans" is treated
                    // as a learning plan rather than a category.
                    if (mti.ParentTreeNode is ITreeTop && ((ITreeTop)mti.ParentTreeNode).ItemName.Equals("learningplans"))
                        selectedIsPlaylist = true;

                    // The flag is captured before the CategoryTree sweep below, which can clear it
                    // on the clicked item itself.
                    bool wasEnrolled = mti.LibraryEnrolled;
                    // Only an IsPlaylist value of "HIDDEN", in any letter case, marks a
                    // non-category item; every other value counts as a category.
                    bool selectedTreeIsCategory = mti.IsPlaylist.ToUpper() != "HIDDEN";

                    bool wasPlaylistTree = selectedIsPlaylist;

                    // Learning plans skip this parent update; their parents are handled through
                    // MenuParentItems further down.
                    if (!wasPlaylistTree)
                        _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfTreeItem(mti, mti.LibraryEnrolled);

                    if (!selectedTreeIsCategory)
                    {
                        // Keeps a single playlist selection: every other tree item in the shared
                        // "PlaylistTree" collection is unchecked.
                        foreach (var obj in _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"))
                        {
                            var iT = obj as ITreeItem;
                            if (iT != null)
                            {
                                if (iT != mti)
                                    iT.LibraryEnrolled = false;
                            }
                        }

                        // A hidden item never gives its own name to the playlist.
                        _viewModel.PlaylistName = "UNTITLED";
                    }

                    if (selectedTreeIsCategory)
                    {
                        foreach (var obj in _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"))
                        {
                            var iT = obj as ITreeItem;
                            if (iT != null)
                            {
                                if (iT != mti)
                                    iT.LibraryEnrolled = false;
                            }
                        }

                        // When the clicked category is checked, other categories are cleared:
                        // top-level items other than mti unconditionally, and items one or two
                        // levels under a tree top only when none of their courses is enrolled.
                        if (mti.LibraryEnrolled)
                        {
                            foreach (var obj in _containerProvider.Resolve<ObservableCollection<object>>("CategoryTree"))
                            {
                                if (obj is ITreeItem)
                                {
                                    var ti = obj as ITreeItem;
                                    if (ti != mti)
                                        ti.LibraryEnrolled = false;
                                }
                                else
                                {
                                    var tt = obj as ITreeTop;
                                    if (tt != null)
                                    {
                                        foreach (var treeItemTwo in tt.TreeItems)
                                        {
                                            if (treeItemTwo is ITreeItem)
                                            {
                                                var ty = treeItemTwo as ITreeItem;
                                                // This test does not exclude mti, so the clicked
                                                // item is unchecked here when it sits under a tree
                                                // top and none of its courses is enrolled yet.
                                                if (ty.MenuCourseItems.All(p => !p.CourseEnrolled))
                                                    ty.LibraryEnrolled = false;
                                            }
                                            else
                                            {
                                                var tl = treeItemTwo as ITreeTop;
                                                if (tl != null)
                                                {
                                                    // The foreach casts every child of a second-level
                                                    // top to ITreeItem, so this depth is expected to
                                                    // hold only items.
                                                    foreach (ITreeItem tm in tl.TreeItems)
                                                    {
                                                        if (tm.MenuCourseItems.All(p => !p.CourseEnrolled))
                                                            tm.LibraryEnrolled = false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                
                            }
                        }
                    }

                    if (selectedTreeIsCategory)
                    {
                        // Restores the clicked item's check if the sweep above cleared it; when
                        // the item was unchecked, every one of its courses is removed without a
                        // locale or enrolled test.
                        if (wasEnrolled)
                        {
                            mti.LibraryEnrolled = true;
                        }
                        else
                        {
                            foreach (var tm2 in mti.MenuCourseItems)
                                _removeEnrolledCourseCommand.Execute(tm2);
                        }

                        // PlaylistName follows the category: its ItemName when checked, otherwise
                        // "" if no course remains enrolled, or "UNTITLED" if some still are.
                        if (mti.LibraryEnrolled)
                        {
                            _viewModel.PlaylistName = mti.ItemName;
                        }
                        else
                        {
                            _viewModel.PlaylistName = !_viewModel.EnrolledCourses.Any() ? "" : "UNTITLED";
                        }
                    }

                    if (selectedIsPlaylist)
                    {
                        // Only enabled parents are touched, and while the plan is checked a parent
                        // that is already enrolled is skipped.
                        foreach (var mpi in mti.MenuParentItems)
                        {
                            if (mpi.ParentEnabled)
                            {
                                if (!mpi.ParentEnrolled || !mti.LibraryEnrolled)
                                {
                                    foreach (var mci in mpi.ChildrenCourses)
                                    {
                                        // Set on each child iteration, so a parent with at least
                                        // one child ends up matching the plan's state.
                                        mpi.ParentEnrolled = mti.LibraryEnrolled;

                                        // Adds the parent's tree item to the course's
                                        // ParentTreeNode collection at most once.
                                        if (!mci.ParentTreeNode.Contains(mpi.TreeItem))
                                            mci.ParentTreeNode.Add(mpi.TreeItem);

                                        // Only a parent with exactly one child course enrolls it;
                                        // with 2 or more children nothing is enrolled here, and
                                        // any enrolled child that passes LocaleFilter is removed
                                        // by the branch below.
                                        if (mti.LibraryEnrolled && _viewModel.LocaleFilter(mci) && (mpi.ChildrenCount == 1))
                                        {
                                            _enrollCourseCommand.Execute(mci);
                                        }
                                        else if (mci.CourseEnrolled || !mti.LibraryEnrolled)
                                        {
                                            if (_viewModel.LocaleFilter(mci))
                                                _removeEnrolledCourseCommand.Execute(mci);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-plan item: each course passing LocaleFilter follows the item's check
                        // state, and removal is attempted only for courses that are enrolled.
                        foreach (IMenuCourseItem mci in mti.MenuCourseItems)
                        {
                            if (mti.LibraryEnrolled)
                            {
                                if (_viewModel.LocaleFilter(mci))
                                    _enrollCourseCommand.Execute(mci);
                            }
                            else
                            {
                                if (mci.CourseEnrolled && _viewModel.LocaleFilter(mci))
                                    _removeEnrolledCourseCommand.Execute(mci);
                            }
                        }
                    }

                    
                    // Runs after all enroll and remove calls, so the helper works from the final
                    // course states.
                    _objCourseCheckorUncheckMethods.UpdateLearningPlanParents(_viewModel);
                    
                    
                    // CourseEnabled goes through Convert.ToBoolean, so it must be a bool or
                    // convertible to one, such as the string "True"; courses failing LocaleFilter
                    // are skipped.
                    foreach (IMenuCourseItem mci in mti.MenuCourseItems.Where(p => Convert.ToBoolean(p.CourseEnabled)))
                    {
                        if (_viewModel.LocaleFilter(mci))
                            _objCourseCheckorUncheckMethods.CheckorUncheckParentsOfCourse(mci, mci.CourseEnrolled, mti.LibraryEnrolled, _viewModel);
                    }
                    _objCourseCheckorUncheckMethods.UpdatePlaylistParents(_viewModel);

                    // When a checked plan still has an enabled, unenrolled parent with more than
                    // one child, the child selector is resolved from the container and executed
                    // with the plan.
                    if ((wasEnrolled && selectedIsPlaylist) && mti.MenuParentItems.Where(mpi2 => mpi2.ParentEnabled && !mpi2.ParentEnrolled).Any(mpi2 => mpi2.ChildrenCourses.Count > 1))
                    {
                        _containerProvider.Resolve<ILpChildSelectorCommand>().Execute(mti);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a cast failure in the tree walk, is logged and
                // swallowed, and enrollment changes made before it stay in place.
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
