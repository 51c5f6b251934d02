/*
 * Backs the manage-groups dialog with collections shared through the container by name: all
 * learners, the picked learners, the group tree and the selected items. Setting ManageUserSelected
 * to a learner runs ManageEnrollUserCommand with that learner. SearchText2 builds one predicate
 * and applies it both to the default view of Users and to the member view of each group. Labels
 * come from the message file and commands are resolved anew on each read of their property.
 * ManageUserCleanup resets checks, lists and selection for the next use of the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The manage-groups dialog: the group tree, the learner list and the learners picked for the group
/// being edited. A click on a learner (ManageUserSelected) adds or takes them off the picked list.
/// </summary>
public class ManageUserViewModel : ObservableObject, IManageUserViewModel
{
    private readonly IMessages _msgFile;
    private IDbUser _enrolledUserSelected;
    private string _manageGroupName = "";
    /// <summary>
    /// -1 means no row of the learner list is selected.
    /// </summary>
    private int _manageUserIndex = -1;
    private IDbUser _manageUserSelected;
    private string _searchText2 = "";
    private string _showAllUsers;
    /// <summary>
    /// Visibility is kept as a string for binding and starts at "Visible".
    /// </summary>
    private string _showGroupCheckbox = "Visible";

    public ManageUserViewModel(IContainerProvider containerProvider)
    {
        ContainerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
        _showAllUsers = _msgFile.getMessage("ShowAllUsers");
        // The four lists are fetched once, by their registered names, and kept for the life of
        // this view model.
        Users = containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");
        ManageEnrolledUsers = containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList");
        Groups = containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
        SelectedItems = containerProvider.Resolve<ObservableCollection<IDbUser>>("SelectedItems");
    }

    public IContainerProvider ContainerProvider { get; }
    public ObservableCollection<IDbUser> Users { get; }
    public ObservableCollection<IDbUser> ManageEnrolledUsers { get; }
    public ObservableCollection<IUserTreeItem> Groups { get; }
    public ObservableCollection<IDbUser> SelectedItems { get; set; }

    public string ManageGroupName
    {
        get => _manageGroupName;
        set { _manageGroupName = value; RaisePropertyChanged("ManageGroupName"); }
    }

    public IDbUser EnrolledUserSelected
    {
        get => _enrolledUserSelected;
        set { _enrolledUserSelected = value; RaisePropertyChanged("EnrolledUserSelected"); }
    }

    public int ManageUserIndex
    {
        get => _manageUserIndex;
        set { _manageUserIndex = value; RaisePropertyChanged("ManageUserIndex"); }
    }

    public IDbUser ManageUserSelected
    {
        get => _manageUserSelected;
        set
        {
            _manageUserSelected = value;
            RaisePropertyChanged("ManageUserSelected");
            // Clearing the selection with null runs no command.
            if (value != null)
                ManageEnrollUserCommand.Execute(value);
        }
    }

    /// <summary>The search text; learners and group members are shown when their name holds it.</summary>
    public string SearchText2
    {
        get => _searchText2;
        set
        {
            // Null is stored as an empty string, so the predicate never sees null.
            _searchText2 = value ?? "";
            RaisePropertyChanged("SearchText2");
            // Empty text shows every learner; otherwise a learner shows when the last or first
            // name contains the text in any casing, so "an" matches "Dana" and "ANDERSON". Items
            // that are not IDbUser are hidden.
            Predicate<object> pred = p => p is IDbUser user && (_searchText2.Length == 0
                || (user.LastName ?? "").Contains(_searchText2, StringComparison.CurrentCultureIgnoreCase)
                || (user.FirstName ?? "").Contains(_searchText2, StringComparison.CurrentCultureIgnoreCase));
            // The default view is shared by controls bound to Users, so they all filter the same
            // way.
            CollectionViewSource.GetDefaultView(Users).Filter = pred;
            Filter_DoWork(Groups, pred);
        }
    }

    public string ShowAllUsers
    {
        get => _showAllUsers;
        set { _showAllUsers = value; RaisePropertyChanged("ShowAllUsers"); }
    }

    public string ShowGroupCheckbox
    {
        get => _showGroupCheckbox;
        set { _showGroupCheckbox = value; RaisePropertyChanged("ShowGroupCheckbox"); }
    }

    public string ManageGroupsTitle => _msgFile.getMessage("ManageGroups");
    public string CancelManageButton => _msgFile.getMessage("Close");
    public string FirstNameColumn => _msgFile.getMessage("FirstName");
    public string LastNameColumn => _msgFile.getMessage("LastName");
    public string UserIDColumn => _msgFile.getMessage("EmployeeID");
    public string RemoteColumn => _msgFile.getMessage("RemoteNumber");
    public string GroupText => _msgFile.getMessage("Group");
    public string SaveText => _msgFile.getMessage("Save");
    public string RemoveText => _msgFile.getMessage("Remove");
    public string CopyText => _msgFile.getMessage("CopyGroup");
    public string RenameText => _msgFile.getMessage("RenameGroup");

    public ICommand ManageRemoveEnrolledUserCommand => Resolve<IManageRemoveEnrolledUserCommand>(ContainerProvider);
    public ICommand CloseManageGroupCommand => Resolve<ICloseManageGroupCommand>(ContainerProvider);
    public ICommand CopyGroupViewCommand => Resolve<ICopyGroupViewCommand>(ContainerProvider);
    public ICommand ManageEnrollUserCommand => Resolve<IManageEnrollUserCommand>(ContainerProvider);
    public ICommand ManageGroupCheckboxCommand => Resolve<IManageGroupCheckboxCommand>(ContainerProvider);
    public ICommand RemoveGroupCommand => Resolve<IRemoveGroupCommand>(ContainerProvider);
    public ICommand RenameGroupViewCommand => Resolve<IRenameGroupViewCommand>(ContainerProvider);
    public ICommand ManageSaveGroupViewCommand => Resolve<IManageSaveGroupViewCommand>(ContainerProvider);
    public ICommand ViewControlPanelCommand => Resolve<IViewControlPanelCommand>(ContainerProvider);

    /// <summary>
    /// Applies the filter to the members shown under each group.
    /// </summary>
    public void Filter_DoWork(ObservableCollection<IUserTreeItem> oC, Predicate<object> pred)
    {
        // Each group's member list gets the same predicate; groups added later get it only when it
        // is set again.
        foreach (var item in oC)
            CollectionViewSource.GetDefaultView(item.GroupItems).Filter = pred;
    }

    public void Refresh_DoWork(ObservableCollection<IUserTreeItem> oC)
    {
        // Re-runs each member view's current filter, for changes the views were not told of.
        foreach (var item in oC)
            CollectionViewSource.GetDefaultView(item.GroupItems).Refresh();
    }

    public void ResetSearchBox()
    {
        // Goes through the setter, so both filters are set back to show everyone.
        SearchText2 = "";
    }

    /// <summary>
    /// Starts the dialog afresh: no group checked, no learner picked, no name.
    /// </summary>
    public void ManageUserCleanup()
    {
        foreach (var group in Groups)
            group.GroupEnrolled = false;
        // Flags are cleared before the list is emptied, while the learners can still be reached
        // through it.
        foreach (var user in ManageEnrolledUsers)
            user.UserAddedToGroup = false;
        ManageEnrolledUsers.Clear();
        SelectedItems.Clear();
        // The field is written directly, so no change notification is raised for
        // ManageUserSelected.
        _manageUserSelected = null;
        EnrolledUserSelected = null;
        ManageUserIndex = -1;
        ManageGroupName = "";
    }
}
