/*
 * A named parent entry holding course items, with its own enrollment and enabled flags, a
 * read-only child count and the ITreeItem it belongs to.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BriraTix.Core.Interface
{
    public interface IMenuParentItem 
    {
        string ParentName { get; set; }
        bool ParentEnrolled { get; set; }
        bool ParentEnabled { get; set; }
        int ChildrenCount { get; }
        ObservableCollection<IMenuCourseItem> ChildrenCourses { get; set; }
        ITreeItem TreeItem { get; set; }
        event PropertyChangedEventHandler PropertyChanged;
        int? Priority { get; set; }
    }
}
