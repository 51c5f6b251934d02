/*
 * Toggles whether a user belongs to the group being built in the manage-users screen. An unflagged
 * user gets UserAddedToGroup set and is appended to the shared "ManageUsersEnrolledList". A
 * flagged user has the flag cleared and is handed to the manage view model's remove command. In
 * both cases an empty group name is then replaced with the localized "UNTITLED" message, and
 * exceptions are only logged.
 */
using System;
using System.Collections.ObjectModel;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class ManageEnrollUserCommand : IManageEnrollUserCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;

        public ManageEnrollUserCommand(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object userenrolled)
        {
            try
            {

                var selecteduser = (IDbUser)userenrolled;
                if (selecteduser == null)
                    return;
                var manageUserViewModel = _containerProvider.Resolve<IManageUserViewModel>();
                // The user's own flag decides the direction, so running this twice on the same
                // user adds and then removes them.
                if (!selecteduser.UserAddedToGroup)
                {
                    selecteduser.UserAddedToGroup = true;
                    ObservableCollection<IDbUser> enrolUsers = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList");
                    enrolUsers.Add(selecteduser);

                }
                else
                {
                    selecteduser.UserAddedToGroup = false;
                    manageUserViewModel.ManageRemoveEnrolledUserCommand.Execute(
                        selecteduser);
                }
                // Only an empty name is replaced, so a name that is already set, such as a checked
                // group's name, is kept.
                if (manageUserViewModel.ManageGroupName == "")
                {
                    manageUserViewModel.ManageGroupName = _containerProvider.Resolve<IMessages>().getMessage("UNTITLED");
                }
            }
            catch (Exception exc)
            {
                _customLogger.LogException(exc);
            }
        }
    }
}
