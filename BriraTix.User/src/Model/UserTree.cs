using System.Collections.ObjectModel;
using BriraTix.Core.Interface;

namespace BriraTix.User.Model;

/// <summary>
/// Helpers for the group tree list; names are compared ignoring case.
/// </summary>
public class UserTree
{
    /// <summary>
    /// Sorts the list in place by item name, moving items so bound views follow.
    /// </summary>
    public void BubbleSort(ObservableCollection<IUserTreeItem> oc)
    {
        for (var i = oc.Count - 1; i > 0; i--)
        {
            for (var j = 0; j < i; j++)
            {
                if (string.Compare(oc[j].ItemName, oc[j + 1].ItemName, true) > 0)
                    oc.Move(j, j + 1);
            }
        }
    }

    /// <summary>
    /// Returns the index of the item with that name, or -1 when there is none.
    /// </summary>
    public int FindName(string nameToFind, ObservableCollection<IUserTreeItem> oc)
    {
        for (var i = 0; i < oc.Count; i++)
        {
            if (string.Compare(oc[i].ItemName, nameToFind, true) == 0)
                return i;
        }
        return -1;
    }
}
