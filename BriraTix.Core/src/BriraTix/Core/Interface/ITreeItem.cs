using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// A category, playlist or learning plan node of the course tree.
    /// </summary>
    public interface ITreeItem
    {
        string ItemName { get; set; }
        string IsPlaylist { get; set; }
        bool IsInSelfService { get; set; }
        string LearningPlanEndDate { get; set; }
        bool LibraryEnrolled { get; set; }
        object ParentTreeNode { get; set; }
        ObservableCollection<IMenuCourseItem> MenuCourseItems { get; }
        ObservableCollection<IMenuParentItem> MenuParentItems { get; }
    }
}
