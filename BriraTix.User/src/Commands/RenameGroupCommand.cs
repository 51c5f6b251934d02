/*
 * Renames a group from the edit-group dialog. Execute checks the new name held by the dialog's
 * view model. An empty or reserved name shows a message and leaves the dialog open. If the new
 * name differs from the current one only in case, or no other group has it, the rename runs
 * directly. Otherwise the user is asked to overwrite, and on OK the existing group with that name
 * is deleted first. Rename_DoWork reads _groupTree and _newGroupName, so Execute must set both
 * before calling it. After that the dialog closes, and the manage-group command may run again
 * depending on an app-state flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using BriraTix.User.Model;

namespace BriraTix.User.Commands
{
    public class RenameGroupCommand : IRenameGroupCommand
    {
        #region Fields

        private readonly IEditGroupViewModel _viewModel;
        private readonly IManageUserViewModel _manageUserViewModel;
        private readonly UserTree _menuTree = new UserTree();
        private readonly ICustomLogger _customLogger;
        private readonly IUserViewModel _userViewModel;

        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _msgFile;
        /// <summary>
        /// Set on every Execute and read by Rename_DoWork.
        /// </summary>
        IUserTreeItem _groupTree;
        string _newGroupName;

        #endregion Fields
        #region Constructors

        public RenameGroupCommand(
            IContainerProvider containerProvider,
            IEditGroupViewModel vm,
            IUserViewModel userviewmodel,
            IManageUserViewModel manageUserViewModel)
        {
            _viewModel = vm;
            _manageUserViewModel = manageUserViewModel;
            _userViewModel = userviewmodel;
            _containerProvider = containerProvider;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        #endregion Constructors

        #region Private methods
        // These are created because of code analysis rules for performance
        private string _enterGroupNameMessage;
        private string EnterGroupNameMessage
        {
            get
            {
                // Caches the message text on the first read; the properties below follow the same
                // pattern.
                return _enterGroupNameMessage ?? (_enterGroupNameMessage = _msgFile.getMessage("EnterGroupNameMessage"));
            }
        }

        // These are created because of code analysis rules for performance
        private string _reservedGroupInformation;
        private string ReservedGroupInformation
        {
            get
            {
                return _reservedGroupInformation ?? (_reservedGroupInformation = _msgFile.getMessage("ReservedGroupInformation"));
            }
        }

        // These are created because of code analysis rules for performance
        private string _saveChangesInformation;
        private string SaveChangesInformation
        {
            get
            {
                return _saveChangesInformation ?? (_saveChangesInformation = _msgFile.getMessage("SaveChangesMessage"));
            }
        }
        // These are created because of code analysis rules for performance
        private string _groupMessage;
        private string GroupMessage
        {
            get
            {
                return _groupMessage ?? (_groupMessage = _msgFile.getMessage("GroupMessage"));
            }
        }

        #endregion Private methods
        #region IRenameGroupCommand Members
        //is command in state where it can execute
        public Boolean CanExecute(object param)
        {
            return true;
        }

        //notify any control of state change
        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                _groupTree = (IUserTreeItem)param;
                // An empty name is caught here, but a name of only spaces passes this check.
                _newGroupName = _viewModel.NewGroupName;
                if (string.IsNullOrEmpty(_newGroupName))
                {
                    _viewModel.Msgs = EnterGroupNameMessage;
                    _viewModel.IsFocused = true;
                    return;
                }
                // The comparison ignores case, so "last group" is refused as well.
                if (_newGroupName.ToUpper() == "LAST GROUP")
                {
                    _viewModel.Msgs = ReservedGroupInformation;
                    _viewModel.IsFocused = true;
                    return;
                }

                // A change of case only, such as "math" to "Math", skips the duplicate check.
                // Otherwise the group would count as its own conflict.
                if (_viewModel.SelectedGroupName.Equals(_newGroupName, StringComparison.CurrentCultureIgnoreCase))
                {
                    Rename_DoWork();
                }
                else
                {
                    var gList = _containerProvider.Resolve<IGroupList>("GroupList");
                    // This assumes the GroupList object is an ObservableCollection<IDbGroup>; if
                    // it is not, the cast throws and the error is logged.
                    var elementsToRemove = ((ObservableCollection<IDbGroup>)gList).Where(p => p.GroupName.ToUpper() == _newGroupName.ToUpper()).Select(p=>p.GroupName);
                    // The query is turned into a list once, so Any and ElementAt do not run it
                    // twice.
                    var groupNames = elementsToRemove as IList<string> ?? elementsToRemove.ToList();
                    if (!groupNames.Any())
                    {
                        Rename_DoWork();
                    }
                    else
                    {
                        // The question shows the stored spelling of the existing group's name.
                        var result = WPFMessageBox.Show(
                            SaveChangesInformation + groupNames.ElementAt(0) + GroupMessage, "Question",
                            MessageBoxButton.OKCancel, MessageBoxImage.Question);
                        if (result == MessageBoxResult.OK)
                        {
                            // delete old group name	
                            var groupTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
                            // The index is taken before the store removal and is used right after
                            // it to drop the tree node.
                            var index = _menuTree.FindName(_newGroupName, groupTreeList);
                            gList.RemoveGroup(_newGroupName);
                            groupTreeList.RemoveAt(index);
                            Rename_DoWork();
                            _viewModel.Msgs = "";
                        }
                    }
                }
                // This line also runs when the overwrite question is cancelled, so the dialog
                // closes without a rename.
                _viewModel.CloseViewCommand.Execute(null);  // close window

                var appState = _containerProvider.Resolve<IAppState>();
                // The flag is cleared before the manage-group command runs, so the return happens
                // only once.
                if (!appState.ReturnToManageUsersAfterSavingGroup)
                    return;
                appState.ReturnToManageUsersAfterSavingGroup = false;
                _containerProvider.Resolve<IManageGroupCommand>().Execute(null);
            }
            catch (Exception exp)
            {
                _customLogger.LogException(exp);
            }
        }
        #endregion IRenameGroupCommand Members

        void Rename_DoWork()
        {
            // The store uses the tree item's name as the old name, while the combo list uses the
            // dialog's SelectedGroupName.
            _containerProvider.Resolve<IGroupList>("GroupList").RenameGroup(_groupTree.ItemName, _newGroupName);
            var localGroupList = _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList");
            localGroupList.Remove(_viewModel.SelectedGroupName);
            // After an overwrite, the combo list can still hold the new name, because the
            // overwrite removed that group from the store and the tree but not from this list. In
            // that case the name is not added twice, and a filter set to that name is cleared.
            if (!localGroupList.Contains(_newGroupName))
                localGroupList.Add(_newGroupName);
            else
                if (_userViewModel.GroupSelected != null &&
                    _userViewModel.GroupSelected.Equals(_newGroupName,
                                                 StringComparison.CurrentCultureIgnoreCase))
                {
                    _userViewModel.GroupSelected = null;
                }
            _userViewModel.RaiseGroupList();
            _groupTree.ItemName = _newGroupName;
            // The manage view's name is updated only when it showed the renamed group, in any
            // case.
            if (_manageUserViewModel.ManageGroupName.Equals(_viewModel.SelectedGroupName, StringComparison.CurrentCultureIgnoreCase))
                _manageUserViewModel.ManageGroupName = _newGroupName;
            _viewModel.SelectedGroupName = _newGroupName;

            // The tree is re-sorted last, after the item has its new name.
            _menuTree.BubbleSort(_containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList"));  // Sort Group Tree List and save new sort			
        }
    }
}
