/*
 * Propagates a course's checked or unchecked state upward through a menu tree: first to the
 * course's parent items, then to each item's enclosing top, then to one top above that.
 * CheckorUncheckParentsOfCourse sets each parent item's LibraryEnrolled from its enabled children
 * and calls CheckorUncheckParentsOfTreeItem. That method sets the enclosing top from all its
 * children and calls CheckorUncheckParentsOfTreeTop, which updates one more level and stops.
 * Unchecking clears each level without looking at siblings. UpdateLearningPlanParents and
 * UpdatePlaylistParents recompute item states across whole trees held by the view model.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class CourseCheckUncheckMethods
    {
        /// <summary>
        /// Only parent nodes that are ITreeItem are handled; all others are skipped. isChecked
        /// chooses between the all-enrolled test and the any-unenrolled test.
        /// </summary>
        public void CheckorUncheckParentsOfCourse(IMenuCourseItem course, bool childChecked, bool isChecked, ICourseViewModel viewModel)
        {
            foreach (var p in course.ParentTreeNode)
            {
                if(p is ITreeItem)
                {
                    var p1 = p as ITreeItem;
                    // An item counts as a learning-plan item only when its direct parent is an
                    // ITreeTop whose ItemName equals "learningplans" exactly. Such items follow
                    // MenuParentItems; all others follow MenuCourseItems.
                    var isLearningPlanItem = p1.ParentTreeNode is ITreeTop ? ((ITreeTop)p1.ParentTreeNode).ItemName.Equals("learningplans") : false;

                    if (isChecked)
                    {
                        // Disabled children are ignored. If no enabled child remains, All returns
                        // true and the item becomes enrolled. Example: three enabled enrolled
                        // courses plus one disabled unenrolled course gives true.
                        bool AllChildrenChecked = isLearningPlanItem ? p1.MenuParentItems.Where(
                            p => Convert.ToBoolean(p.ParentEnabled)).All(b => b.ParentEnrolled) : p1.MenuCourseItems.Where(
                            p => Convert.ToBoolean(p.CourseEnabled)).All(b => b.CourseEnrolled);

                        // This only ever sets true, so when not all children are enrolled the item
                        // keeps its previous LibraryEnrolled.
                        if (AllChildrenChecked)
                        {
                            p1.LibraryEnrolled = true;
                        }

                        if (AllChildrenChecked && p1.IsPlaylist.ToUpper() == "HIDDEN")
                        {
                            p1.LibraryEnrolled = true;
                        }
                    }
                    else
                    {

                        // Any returns false when there are no enabled children, so such an item
                        // keeps its current state.
                        bool AtLeastOneIsUnchecked = isLearningPlanItem ? p1.MenuParentItems.Where(
                            p => Convert.ToBoolean(p.ParentEnabled)).Any(b => !b.ParentEnrolled) : p1.MenuCourseItems.Where(
                                p => Convert.ToBoolean(p.CourseEnabled)).Any(b => !b.CourseEnrolled);

                        if (AtLeastOneIsUnchecked)
                        {
                            p1.LibraryEnrolled = false;
                            // IsPlaylist is upper-cased before the compare, so a null value throws
                            // here. For non-HIDDEN items the playlist name becomes "UNTITLED"
                            // while any enrolled course remains, or empty otherwise.
                            if (p1.IsPlaylist.ToUpper() != "HIDDEN")
                                viewModel.PlaylistName = viewModel.EnrolledCourses.Any() ? "UNTITLED" : "";
                        }
                    }
                    // Runs for every ITreeItem parent with its resulting LibraryEnrolled, even
                    // when that value did not change.
                    this.CheckorUncheckParentsOfTreeItem(p1, p1.LibraryEnrolled);
                }
            }
        }

        public void CheckorUncheckParentsOfTreeItem(ITreeItem treeItem, bool ischecked)
        {
            if(ischecked)
            {
                // Starts false, so a top with no ITreeItem or ITreeTop children ends unenrolled.
                // Children of other types are skipped and do not reset the flag. Example:
                // enrolled, enrolled, unenrolled gives false, and the loop breaks at the third
                // child.
                bool AllChildrenChecked = false;
                var parentTop = treeItem.ParentTreeNode as ITreeTop;
                if (parentTop == null) return;

                foreach (var p in parentTop.TreeItems)
                {
                    if(p is ITreeItem)
                    {
                        if((p as ITreeItem).LibraryEnrolled == true)
                        {
                            AllChildrenChecked = true;
                        }
                        else
                        {
                            AllChildrenChecked = false;
                            break;
                        }
                    }
                    else if(p is ITreeTop)
                    {
                        if ((p as ITreeTop).LibraryEnrolled == true)
                        {
                            AllChildrenChecked = true;
                        }
                        else
                        {
                            AllChildrenChecked = false;
                            break;
                        }
                    }
                }

                parentTop.LibraryEnrolled = AllChildrenChecked;

                // Passes the top's new state one level further up.
                this.CheckorUncheckParentsOfTreeTop(parentTop, parentTop.LibraryEnrolled);
            }
            else
            {
                var parentTop = treeItem.ParentTreeNode as ITreeTop;
                if (parentTop == null) return;
                {
                    // Unchecking needs no sibling check, because one unenrolled child is enough to
                    // clear the top.
                    parentTop.LibraryEnrolled = false;
                    this.CheckorUncheckParentsOfTreeTop(parentTop, parentTop.LibraryEnrolled);
                }
            }
        }

        /// <summary>
        /// Applies the same all-children test to the top's own parent, but does not recurse, so
        /// propagation ends at that grandparent.
        /// </summary>
        public void CheckorUncheckParentsOfTreeTop(ITreeTop treeTop, bool isChecked)
        {
            if(isChecked)
            {
                bool AllChildrenChecked = false;
                var parentTop = treeTop.ParentTreeNode as ITreeTop;
                // A top whose parent is not an ITreeTop ends the propagation.
                if (parentTop == null) return;
                var pTop = parentTop;
                foreach (var p in pTop.TreeItems)
                {
                    if (p is ITreeItem)
                    {
                        if ((p as ITreeItem).LibraryEnrolled == true)
                        {
                            AllChildrenChecked = true;
                        }
                        else
                        {
                            AllChildrenChecked = false;
                            break;
                        }
                    }
                    else if (p is ITreeTop)
                    {
                        if ((p as ITreeTop).LibraryEnrolled == true)
                        {
                            AllChildrenChecked = true;
                        }
                        else
                        {
                            AllChildrenChecked = false;
                            break;
                        }
                    }
                }

                pTop.LibraryEnrolled = AllChildrenChecked;
            }
            else
            {
                var parentTop = treeTop.ParentTreeNode as ITreeTop;
                if (parentTop == null) return;
                parentTop.LibraryEnrolled = false;
            }
        }

        /// <summary>
        /// Entries in LearningPlanTrees that are not ITreeItem are skipped.
        /// </summary>
        public void UpdateLearningPlanParents(ICourseViewModel cvm)
        {
            foreach(var r in cvm.LearningPlanTrees)
            {
                var treeItem = r as ITreeItem;
                if(treeItem != null)
                {
                    foreach(var p in treeItem.MenuParentItems)
                    {
                        // Example: child courses with enrolled flags false, true, false make the
                        // parent enrolled. A parent with no child courses gets false.
                        p.ParentEnrolled = p.ChildrenCourses.Any(mci => mci.CourseEnrolled);
                    }

                    // Enrolled when every enabled parent entry is enrolled, which also holds when
                    // no entry is enabled.
                    treeItem.LibraryEnrolled = treeItem.MenuParentItems.Where(parent => parent.ParentEnabled).All(
                        parent => parent.ParentEnrolled);
                }
            }
        }

        /// <summary>
        /// Each playlist item is recomputed from its enabled courses only when at least one enabled
        /// course is enrolled. Example: enabled courses true and false set the item to false; if no
        /// enabled course is enrolled, the item keeps its value.
        /// </summary>
        public void UpdatePlaylistParents(ICourseViewModel cvm)
        {
            foreach(var p in cvm.PlaylistTrees)
            {
                if(p is ITreeItem)
                {
                    var pItem = p as ITreeItem;
                    foreach(var parent in pItem.MenuCourseItems)
                    {
                        if(parent.CourseEnabled)
                        {
                            if(parent.CourseEnrolled)
                            {
                                pItem.LibraryEnrolled = pItem.MenuCourseItems.Where(x => x.CourseEnabled).All(
                                    x => x.CourseEnrolled);
                            }
                        }
                    }
                }
            }
        }

    }
}
