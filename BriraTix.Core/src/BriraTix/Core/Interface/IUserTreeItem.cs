using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// A group node of the user tree.
    /// </summary>
    public interface IUserTreeItem
    {
        string ItemName { get; set; }
        bool GroupEnrolled { get; set; }
        ObservableCollection<IDbUser> GroupItems { get; }
    }
}
