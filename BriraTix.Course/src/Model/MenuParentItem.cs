/*
 * Groups menu course items under a named parent node. It exposes an enrollment flag that raises
 * PropertyChanged only when it changes, plus a count of the child items still shown.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class MenuParentItem : INotifyPropertyChanged, IMenuParentItem
    {
        private bool _parentEnrolled;

        public string ParentName { get; set; }
        public bool ParentEnrolled
        {
            get => _parentEnrolled;
            set
            {
                if (value != _parentEnrolled)
                {
                    _parentEnrolled = value;
                    NotifyPropertyChanged("ParentEnrolled");
                }
            }
        }

        public bool ParentEnabled { get; set; }
        /// <summary>
        /// Counted on every read from the items whose CourseFiltered is false, so ChildrenCourses
        /// must be set first; the count raises no change notification of its own.
        /// </summary>
        public int ChildrenCount => ChildrenCourses.Count(x => !x.CourseFiltered);

        public ObservableCollection<IMenuCourseItem> ChildrenCourses { get; set; }
        public ITreeItem TreeItem { get; set; }
        public int? Priority { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
