using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Builds the group tree of the user screens.
    /// </summary>
    public interface IUserTreeBuilding
    {
        ObservableCollection<IUserTreeItem> CreateGroupTreeCollection(ObservableCollection<IDbGroup> groups, ObservableCollection<IDbUser> users);
    }
}
