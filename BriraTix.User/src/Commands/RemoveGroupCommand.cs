/*
 * Deletes a named group after the user confirms. The reserved "LAST GROUP" is refused in any
 * letter case. The group is removed from the "GroupList" store, then from the "ComboGroupList"
 * strings, then from the "GroupTreeList" tree. Between those steps the user view model's group
 * list is refreshed, and the manage view's group name is finally set to the "UNTITLED" message.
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
    public class RemoveGroupCommand : IRemoveGroupCommand
    {
        #region Fields
        private readonly ICustomLogger _customLogger;
        /// <summary>
        /// Used only to find the group's position in the tree list.
        /// </summary>
        private readonly UserTree _userTree = new UserTree();
        private readonly IContainerProvider _containerProvider;
        private readonly IUserViewModel _userViewModel;
        private readonly IMessages _msgFile;

        #endregion Fields
        #region Constructors

        public RemoveGroupCommand(IContainerProvider containerProvider, IUserViewModel userViewModel)
        {
            _containerProvider = containerProvider;
            _userViewModel = userViewModel;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        #endregion Constructors
        #region private methods
        // These are created because of code analysis rules for performance
        private string _reservedGroupDeleteInformation;
        private string ReservedGroupDeleteInformation
        {
            get
            {
                // Looks up the text once and caches it; the next property uses the same pattern.
                return _reservedGroupDeleteInformation ?? (_reservedGroupDeleteInformation = _msgFile.getMessage("ReservedGroupDeleteInformation"));
            }
        }

        // These are created because of code analysis rules for performance
        private string _aboutToDeleteMessage;
        private string AboutToDeleteMessage
        {
            get
            {
                return _aboutToDeleteMessage ?? (_aboutToDeleteMessage = _msgFile.getMessage("AreYouSureYouWantToDelete"));
            }
        }
        #endregion private methods
        #region IRemoveGroupCommand Members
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
                // A parameter that is not a UserTreeItem makes the cast throw, and the error is
                // only logged.
                var groupTree = (UserTreeItem)param;
                var groupName = groupTree.ItemName;

                // Upper-casing makes the reserved-name check ignore case, so "Last Group" is
                // refused too.
                if (groupName.ToUpper() == "LAST GROUP")
                {
                    _customLogger.LogMessageBox(ReservedGroupDeleteInformation, Category.Information, Priority.Low);
                    return;
                }

                var groupTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
                // The position is found before the confirmation dialog and is used for RemoveAt
                // after the store has been updated.
                var index = _userTree.FindName(groupName, groupTreeList);
                // Any answer other than OK leaves every list unchanged.
                var result = WPFMessageBox.Show((AboutToDeleteMessage + " " + groupName + "?"), "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);// verify delete
                if (result != MessageBoxResult.OK)
                    return;
                // The store is updated first. If that throws, the combo list and tree keep the
                // group.
                _containerProvider.Resolve<IGroupList>("GroupList").RemoveGroup(groupName);  // remove from DB			                
                _containerProvider.Resolve<ObservableCollection<string>>("ComboGroupList").Remove(groupName);
                _userViewModel.RaiseGroupList();
                groupTreeList.RemoveAt(index);

                // Resets the manage view's group name whichever group was deleted.
                _containerProvider.Resolve<IManageUserViewModel>().ManageGroupName = _msgFile.getMessage("UNTITLED");
            }
            catch (Exception exp)
            {
                _customLogger.LogException(exp);
            }
        }
        #endregion IRemoveGroupCommand Members
    }
}
