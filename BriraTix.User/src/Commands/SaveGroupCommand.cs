/*
 * Saves the enrolled users as a named group. It either adds a new group or replaces an existing
 * one, asking first unless the group is Last Group. Execute checks the name and builds a tree item
 * from the matching ManageUserList entries. It then goes to AddGroup or UpdateGroup, which both
 * update GroupList and the user view model's Groups collection. The group lists are resolved from
 * the container on every access rather than kept in fields. With the public constructor, each
 * finished save raises OnExecuteFinished, which refreshes the user view model's group list, and
 * any exception is logged and swallowed.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.Extensions;
using BriraTix.User.Model;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BriraTix.User.Commands
{
    public class SaveGroupCommand : ISaveGroupCommand
    {
        /// <summary>
        /// Alias that Execute maps to LAST_GROUP, so a caller can save under the reserved name that
        /// typed input is refused.
        /// </summary>
        public const string QUATETRO_LASTGROUP_QUATETRO = "QUATETRO-LASTGROUP-QUATETRO";
        /// <summary>
        /// Reserved name, compared ignoring case: "last group" is also rejected from input, and an
        /// existing one is overwritten without a prompt.
        /// </summary>
        public const string LAST_GROUP = "Last Group";

        private readonly ICustomLogger _customLogger;

        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;
        private readonly IWPFMessageBoxShowCore _messageBox;
        protected readonly IBaseSaveGroupViewModel _viewModel;
        protected readonly IUserViewModel _userViewModel;
        /// <summary>
        /// Each of these properties resolves a named container registration on every read.
        /// </summary>
        protected IGroupList GroupList => _containerProvider.Resolve<IGroupList>("GroupList");
        protected virtual ObservableCollection<IDbUser> UsersEnrolledList => _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
        protected virtual ObservableCollection<IDbUser> ManageUserList => _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUserList");
        protected ObservableCollection<string> ComboGroupList => _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList");
        /// <summary>
        /// Raised after an add, an update or a confirmation prompt; the early returns for an empty
        /// or reserved name do not raise it.
        /// </summary>
        protected event EventHandler OnExecuteFinished;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Chains to the protected constructor, then subscribes the refresh handler; a derived
        /// class using only the protected constructor gets no RaiseGroupList call after saving.
        /// </summary>
        public SaveGroupCommand(IContainerProvider containerProvider,
            ISaveGroupViewModel vm,
            IUserViewModel userviewmodel,
            IMessages msgFile,
            ICustomLogger customLogger,
            IWPFMessageBoxShowCore messageBox) : this(containerProvider, userviewmodel, msgFile, customLogger, vm, messageBox)
        {
            this._viewModel = vm;
            OnExecuteFinished += SaveGroupCommand_OnExecuteFinished;
        }

        /// <summary>
        /// Takes the base view-model interface, so derived commands can pass a different save-group
        /// view model.
        /// </summary>
        protected SaveGroupCommand(IContainerProvider containerProvider,
            IUserViewModel userviewmodel,
            IMessages msgFile,
            ICustomLogger customLogger,
            IBaseSaveGroupViewModel vm,
            IWPFMessageBoxShowCore messageBox)
        {
            _msgFile = msgFile;
            _containerProvider = containerProvider;
            _userViewModel = userviewmodel;
            _customLogger = customLogger;
            _viewModel = vm;
            _messageBox = messageBox;
        }

        private void SaveGroupCommand_OnExecuteFinished(object sender, EventArgs e)
        {
            _userViewModel.RaiseGroupList();
        }

        /// <summary>
        /// Message texts are looked up by key on every read.
        /// </summary>
        private string EnterGroupNameMessage => _msgFile.getMessage("EnterGroupNameMessage");
        private string ReservedGroupInformation => _msgFile.getMessage("ReservedGroupInformation");
        private string SaveChangesMessage => _msgFile.getMessage("SaveChangesMessage");
        private string GroupMessage => _msgFile.getMessage("GroupMessage");

        public bool CanExecute(object param)
        {
            return true;
        }

        public void Execute(object param)
        {
            try
            {
                // A parameter that is not a string throws InvalidCastException here, which the
                // catch below logs.
                string newGroupName = (string) param;
                if (string.IsNullOrEmpty(newGroupName))
                {
                    _viewModel.Msgs = EnterGroupNameMessage;
                    _viewModel.IsFocused = true;
                    return;
                }
                if (string.Compare(newGroupName, LAST_GROUP, true) == 0)
                {
                    _viewModel.Msgs = ReservedGroupInformation;
                    _viewModel.IsFocused = true;
                    return;
                }

                // The alias is translated only after the reserved-name check, so this path reaches
                // LAST_GROUP without being rejected.
                if (string.Compare(newGroupName, QUATETRO_LASTGROUP_QUATETRO, true) == 0)
                {
                    newGroupName = LAST_GROUP;
                }
                IUserTreeItem newGroupTree = new UserTreeItem(newGroupName);
                //Adding users to the group
                foreach (var user in UsersEnrolledList)
                {
                    // Each enrolled user is swapped for the ManageUserList entry with the same
                    // StudentNumber; First throws if none matches, which aborts the save before
                    // any list changes.
                    IDbUser manageUserItem = ManageUserList.First(x => x.StudentNumber == user.StudentNumber);
                    newGroupTree.GroupItems.Add(manageUserItem);
                }

                // Only AddGroup uses this index. The predicate matches names that sort after the
                // new one, ignoring case: with groups "Alpha" and "Delta", saving "Charlie"
                // matches "Delta".
                int insertSpot = FindSpotInListToInsertNewName(newGroupName, _userViewModel.Groups);

                if (!GroupList.GroupExist(newGroupName))
                {
                    AddGroup(insertSpot, newGroupName, newGroupTree);
                    _viewModel.CloseViewCommand.Execute(null);
                    // A new group closes the dialog and refreshes at once, with no prompt.
                    OnExecuteFinished?.Invoke(this, new EventArgs());
                    return;
                }

                //Don't ask user about saving last group and override it
                if (string.Compare(newGroupName, LAST_GROUP, true) == 0)
                {
                    // An existing Last Group is overwritten silently, and the dialog stays open.
                    UpdateGroup(newGroupName, newGroupTree);
                    OnExecuteFinished?.Invoke(this, new EventArgs());
                    return;
                }

                // The prompt is SaveChangesMessage, the group name and GroupMessage joined
                // together, with OK and Cancel buttons.
                MessageBoxResult r = _messageBox.ShowCore(_containerProvider, null, SaveChangesMessage + newGroupName + GroupMessage, WPFMessageBox.GetCorrespondingCaptionByLanguage("Question"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                switch (r)
                {
                    case MessageBoxResult.OK:
                        {
                            UpdateGroup(newGroupName, newGroupTree);
                            _viewModel.CloseViewCommand.Execute(null);
                            break;
                        }
                    case MessageBoxResult.Cancel:
                        {
                            // Cancel leaves the existing group unchanged, keeps the dialog open
                            // and sets focus back on it.
                            _viewModel.IsFocused = true;
                            break;
                        }
                }
                // Raised whichever button was chosen, so the group list refreshes even after
                // Cancel.
                OnExecuteFinished?.Invoke(this, new EventArgs());
                return;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Stores the group through GroupList, adds the name to the combo list, inserts the tree
        /// item at the index found by Execute, then makes it the current group name.
        /// </summary>
        protected virtual void AddGroup(int insertSpot, string newGroupName, IUserTreeItem newGroupTree)
        {
            GroupList.AddGroup(newGroupName, UsersEnrolledList);
            ComboGroupList.Add(newGroupName);
            _userViewModel.Groups.Insert(insertSpot, newGroupTree);
            _userViewModel.GroupName = newGroupName;
        }

        private void UpdateGroup(string newGroupName, IUserTreeItem newGroupTree)
        {
            // The lookup uses equality that ignores case, so an existing "Team" matches a save of
            // "TEAM". The old item is removed and the new one inserted at that index, then the
            // collection is re-sorted by name.
            int index = FindName(newGroupName, _userViewModel.Groups);
            GroupList.UpdateGroup(newGroupName, UsersEnrolledList);
            _userViewModel.Groups.RemoveAt(index);
            _userViewModel.Groups.Insert(index, newGroupTree);
            _userViewModel.Groups.SortByUserTreeItemName();
            _userViewModel.GroupName = newGroupName;
        }

        private int FindSpotInListToInsertNewName(string nameToFind, ObservableCollection<IUserTreeItem> oc)
        {
            return oc.FindUserTreeItem(nameToFind, (itemName, toFind) => { return string.Compare(itemName, toFind, true) > 0; });
        }

        private int FindName(string nameToFind, ObservableCollection<IUserTreeItem> oc)
        {
            return oc.FindUserTreeItem(nameToFind, (itemName, toFind) => { return string.Compare(itemName, toFind, true) == 0; });
        }

    }
}
