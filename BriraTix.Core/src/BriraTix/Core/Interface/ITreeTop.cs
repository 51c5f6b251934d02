using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The top node of a course tree.
    /// </summary>
    public interface ITreeTop
    {
        string ItemName { get; set; }
        bool LibraryEnrolled { get; set; }
        object ParentTreeNode { get; set; }
        ObservableCollection<object> TreeItems { get; }
    }
}
