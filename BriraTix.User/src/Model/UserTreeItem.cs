using System.Collections.ObjectModel;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.User.Model;

/// <summary>
/// A group in the group tree: its name, its members and whether it is checked in the manage
/// dialog.
/// </summary>
public class UserTreeItem : ObservableObject, IUserTreeItem
{
    private string _itemName;
    private bool _groupEnrolled;

    public UserTreeItem(string itemName)
    {
        _itemName = itemName;
    }

    public string ItemName
    {
        get => _itemName;
        set { _itemName = value; RaisePropertyChanged("ItemName"); }
    }

    public ObservableCollection<IDbUser> GroupItems { get; } = new ObservableCollection<IDbUser>();

    public bool GroupEnrolled
    {
        get => _groupEnrolled;
        set { _groupEnrolled = value; RaisePropertyChanged("GroupEnrolled"); }
    }

    public string IsLastClass { get; set; }
}
