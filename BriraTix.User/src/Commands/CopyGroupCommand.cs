/*
 * Creates a new group by copying the members of a selected group under the name typed into the
 * edit-group view model. Execute checks that the name is non-empty, is not the reserved "LAST
 * GROUP" and is not already in GroupList, ignoring case. A failed check is reported through the
 * view model's Msgs and IsFocused. On success the new group is added to GroupTreeList, which is
 * then sorted, and is also registered in GroupList and ComboGroupList. After that the user view
 * model is refreshed, the edit view is closed, and control can go back to group management.
 */
using System;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.User.Model;
using Prism.Ioc;

namespace BriraTix.User.Commands;

public class CopyGroupCommand : ICopyGroupCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;
    private readonly IUserViewModel _userViewModel;
    /// <summary>
    /// Used here only for its BubbleSort over the group tree collection after an insertion.
    /// </summary>
    private readonly UserTree _userTree = new UserTree();
    private readonly IEditGroupViewModel _viewModel;
    private string _enterGroupNameMessage;
    private string _groupNameExistMessage;
    private readonly IMessages _msgFile;
    private string _reservedGroupInformation;

    public CopyGroupCommand(IContainerProvider containerProvider, IEditGroupViewModel vm,
        IUserViewModel userViewModel)
    {
        _viewModel = vm;
        _userViewModel = userViewModel;
        _containerProvider = containerProvider;
        _msgFile = containerProvider.Resolve<IMessages>();
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    /// <summary>
    /// Each message is fetched from IMessages on first use and cached; if getMessage returns null,
    /// it is fetched again on the next access.
    /// </summary>
    private string EnterGroupNameMessage =>
        _enterGroupNameMessage
        ?? (_enterGroupNameMessage = _msgFile.getMessage("EnterGroupNameMessage"));

    private string GroupNameExistsMessage =>
        _groupNameExistMessage
        ?? (_groupNameExistMessage = _msgFile.getMessage("GroupNameExistMessage"));

    private string ReservedGroupInformation =>
        _reservedGroupInformation
        ?? (_reservedGroupInformation = _msgFile.getMessage("ReservedGroupInformation"));

    public bool CanExecute(object param)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;


    public void Execute(object param)
    {
        try
        {
            // The parameter must be an IUserTreeItem; any other type throws InvalidCastException,
            // which the catch block logs.
            var selectedGroup = (IUserTreeItem)param;
            var strGroupName = _viewModel.NewGroupName;
            if (string.IsNullOrEmpty(strGroupName))
            {
                _viewModel.Msgs = EnterGroupNameMessage;
                _viewModel.IsFocused = true;
                return;
            }

            var glist = (System.Collections.ObjectModel.ObservableCollection<IDbGroup>)_containerProvider.Resolve<IGroupList>("GroupList");
            // This query is deferred and only runs when Count is called. It compares upper-cased
            // names, so "Team" and "TEAM" count as the same name.
            var users = from p in glist where p.GroupName.ToUpper() == strGroupName.ToUpper() select p.GroupName;
            // The reserved-name check runs before the duplicate check, so typing "last group"
            // shows the reserved message even if that group already exists.
            if (strGroupName.ToUpper() == "LAST GROUP")
            {
                _viewModel.Msgs = ReservedGroupInformation;
                _viewModel.IsFocused = true;
                return;
            }

            if (users.Count() != 0)
            {
                _viewModel.Msgs = GroupNameExistsMessage;
                _viewModel.IsFocused = true;
                return;
            }

            var initialGroupTree = new UserTreeItem(strGroupName) { IsLastClass = "false" };
            foreach (var dbUser in selectedGroup.GroupItems)
                initialGroupTree.GroupItems.Add(dbUser);

            var groupListCollection =
                _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IUserTreeItem>>(
                        "GroupTreeList")
                    as System.Collections.ObjectModel.ObservableCollection<IUserTreeItem>;
            groupListCollection.Add(initialGroupTree);
            _userTree.BubbleSort(groupListCollection);

            var groupList = _containerProvider.Resolve<IGroupList>("GroupList");
            groupList.AddGroup(strGroupName, initialGroupTree.GroupItems);
            _containerProvider
                .Resolve<System.Collections.ObjectModel.ObservableCollection<string>>("ComboGroupList")
                .Add(strGroupName);

            _userViewModel.RaiseGroupList();
            _viewModel.CloseViewCommand.Execute(null);

            // The flag was set when the copy view opened. It sends control back to the
            // manage-group command once and is then cleared.
            var appState = _containerProvider.Resolve<IAppState>();
            if (!appState.ReturnToManageUsersAfterSavingGroup) return;
            appState.ReturnToManageUsersAfterSavingGroup = false;
            ((ICommand)_containerProvider.Resolve<IManageGroupCommand>()).Execute(null);
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }
}
