/*
 * Handles checking or unchecking a group in the manage-users tree so that at most one group is
 * checked and the enrolled list follows it. Checking a group first empties
 * "ManageUsersEnrolledList" through the remove command, takes the group name from the tree item,
 * and then runs the enroll command on each member. Unchecking removes the group's members and
 * names the session by whatever users are left. The enroll and remove commands are resolved once
 * in the constructor and reused on every call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class ManageGroupCheckboxCommand : IManageGroupCheckboxCommand
    {
        private readonly IManageEnrollUserCommand _enrollUserCommand;
        private readonly IManageRemoveEnrolledUserCommand _removeEnrolledUserCommand;
        private readonly IContainerProvider _containerProvider;
        private readonly IManageUserViewModel _viewModel;

        public ManageGroupCheckboxCommand(IContainerProvider containerProvider, IManageUserViewModel vm)
        {
            _containerProvider = containerProvider;
            _viewModel = vm;
            _removeEnrolledUserCommand = _removeEnrolledUserCommand = _containerProvider.Resolve<IManageRemoveEnrolledUserCommand>();
            _enrollUserCommand = _enrollUserCommand = _containerProvider.Resolve<IManageEnrollUserCommand>();

        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            // A null or non-tree parameter still unchecks every tree item and resets the group
            // name, then returns before any member is touched.
            var tree = param as IUserTreeItem;

            var userTreeList = _containerProvider.Resolve<ObservableCollection<IUserTreeItem>>("GroupTreeList");
            foreach (var item in userTreeList)
            {
                if (item != null && item != tree)
                {
                    item.GroupEnrolled = false;
                }
            }

            if (tree != null && tree.GroupEnrolled)
            {
                // The list is resolved again on each pass, and the loop ends only when each
                // removal takes that first user out of it.
                while (_containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList").Any())
                {
                    var dbUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList").First();
                    _removeEnrolledUserCommand.Execute(dbUser);
                }
            }

            if (tree != null && tree.GroupEnrolled)
            {
                _viewModel.ManageGroupName = tree.ItemName;
            }
            else
            {
                // With no group checked, users still enrolled mean an unnamed group ("UNTITLED");
                // no users means an empty name.
                _viewModel.ManageGroupName = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList").Any()
                    ? "UNTITLED"
                    : "";
            }

            if (tree == null) return;
            foreach (var p in tree.GroupItems)
            {
                // The name was set before any member is enrolled, and the enroll command only
                // fills an empty name, so the tree item's name is kept.
                if (tree.GroupEnrolled)
                {
                    _enrollUserCommand.Execute(p);
                }
                else
                {
                    _removeEnrolledUserCommand.Execute(p);
                }
            }
        }
    }
}
