using System;
using System.Collections.ObjectModel;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.User.Model;

/// <summary>
/// Builds the group tree from the group rows: one item per group name, in the rows' order,
/// holding the learners of the given list that the rows name.
/// </summary>
public class UserTreeBuilding : IUserTreeBuilding
{
    private readonly ICustomLogger _customLogger;

    public UserTreeBuilding(ICustomLogger customLogger)
    {
        _customLogger = customLogger;
    }

    public ObservableCollection<IUserTreeItem> CreateGroupTreeCollection(ObservableCollection<IDbGroup> groups, ObservableCollection<IDbUser> users)
    {
        var tree = new ObservableCollection<IUserTreeItem>();
        try
        {
            foreach (var group in groups.GroupBy(p => p.GroupName))
            {
                var item = new UserTreeItem(group.Key);
                foreach (var row in group)
                {
                    // A member no longer in the learner list is left out.
                    var user = users.FirstOrDefault(p => p.StudentNumber == row.StudentNumber);
                    if (user != null && !item.GroupItems.Contains(user))
                        item.GroupItems.Add(user);
                }
                tree.Add(item);
            }
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
        return tree;
    }
}
