/*
 * Takes one user or a collection of users out of the manage-users enrolled list, clearing each
 * one's UserAddedToGroup flag and resetting the group name and selection on the manage view model.
 * It then refreshes every loaded ManageEnrolledUsersView in the "EnrolledUser-ManageRegion" region
 * and reselects a row near where the first removed user was. Other commands call it to drain or
 * trim that list, and exceptions are only logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    public class ManageRemoveEnrolledUserCommand : IManageRemoveEnrolledUserCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        public ManageRemoveEnrolledUserCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        #region Execute
        public void Execute(object user)
        {
            try
            {
                if (user == null) return;

                ObservableCollection<IDbUser> users;
                // A single user is wrapped in a new collection; a collection that is passed in is
                // used directly and is emptied in place by the loop below.
                if (!(user is ObservableCollection<IDbUser>))
                {
                    users = new ObservableCollection<IDbUser>();
                    users.Add((IDbUser)user);
                }
                else
                {
                    users = (ObservableCollection<IDbUser>)user;
                }

                var curSelectedIndex = 0;
                var enrolledUsers = _containerProvider.Resolve<ObservableCollection<IDbUser>>("ManageUsersEnrolledList");
                if (users.Count > 0)
                {
                    // The first user's position is taken before any removal; it is -1 when that
                    // user is not in the enrolled list.
                    curSelectedIndex = enrolledUsers.IndexOf(users.First());
                }

                var manageUserViewModel = _containerProvider.Resolve<IManageUserViewModel>();
                while (users.Count > 0)
                {
                    var dbUser = users.First();
                    dbUser.UserAddedToGroup = false; // the removed user should ALWAYS be false from by default NOT selected.
                    enrolledUsers.Remove(dbUser);


                    //ONCE removed, decided what to do with the removed user
                    var selectedUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("SelectedItems");
                    // Each pass removes the user from only one of SelectedItems or users. Example:
                    // a single wrapped user that is in SelectedItems leaves SelectedItems on the
                    // first pass, is no longer found there, and leaves users on the second pass,
                    // which ends the loop. When users is the SelectedItems collection itself, one
                    // pass per user is enough.
                    if (selectedUser.Contains(dbUser))
                    {
                        selectedUser.Remove(dbUser);
                    }
                    else
                    {
                        users.Remove(dbUser);
                    }

                    // The name is reset to the localized "UNTITLED" message on every pass,
                    // whichever user was removed.
                    manageUserViewModel.ManageGroupName = _containerProvider.Resolve<IMessages>().getMessage("UNTITLED");
                }
                // Index -1 leaves no row selected until the reselection below.
                manageUserViewModel.ManageUserSelected = null;
                manageUserViewModel.ManageUserIndex = -1;

                // after something is removed.. refresh the group view
                if (!_regionManager.Regions.ContainsRegionWithName("EnrolledUser-ManageRegion")) return;
                var views = _regionManager.Regions["EnrolledUser-ManageRegion"].Views;
                if (!views.Any()) return;

                foreach (var view in views)
                {
                    var myEnrolledUserView = view as ManageEnrolledUsersView;
                    // Only ManageEnrolledUsersView instances that are loaded get refreshed; any
                    // other view in the region is skipped.
                    if (myEnrolledUserView == null || !view.ToString().Contains("ManageEnrolledUsersView") || !myEnrolledUserView.IsLoaded)
                        continue;
                    
                    myEnrolledUserView.ManageEnrolledUserListView.Items.Refresh();

                    // re-select an index for display perspectives
                    var eUserView =
                        views.ToList()[0] as ManageEnrolledUsersView;
                    // The reselection is applied to the region's first view, which need not be the
                    // view just refreshed.
                    if (eUserView == null || eUserView.ManageEnrolledUserListView.Items.Count <= 0) continue;

                    // Example: if the first removed user was at index 2 and 5 rows are left, index
                    // 2 is kept; with 2 rows left, 2 >= 3 fails and index 0 is chosen; a start of
                    // -1 passes the test and selects nothing.
                    eUserView.ManageEnrolledUserListView.SelectedIndex =
                        eUserView.ManageEnrolledUserListView.Items.Count >= curSelectedIndex + 1
                            ? curSelectedIndex
                            : 0;
                }
            }
            catch (Exception exc)
            {
                _customLogger.LogException(exc);
            }
        }
        #endregion
    }
}
