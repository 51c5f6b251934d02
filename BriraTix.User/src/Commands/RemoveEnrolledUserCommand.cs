/*
 * Unenrolls one user or a collection of users from the shared "UsersEnrolledList". For users with
 * a clicker, it also tells the base-station reader over serial. The parameter is used directly if
 * it is an ObservableCollection<IDbUser>; a single IDbUser is wrapped in a new collection. The
 * loop works through that collection from the front. It stops when the collection is empty, or at
 * the first clicker user while the base station is disconnected. Afterwards it refreshes the
 * EnrolledUsersView list and selects an item near the old position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.User.Model;

namespace BriraTix.User.Commands
{
    /// <summary>
    /// Command class to remove enrolled users pertaining to
    /// to this module.
    /// </summary>
    public class RemoveEnrolledUserCommand : IRemoveEnrolledUserCommand
    {
        #region Fields

        private readonly ISerialClass _quatetroSerial;
        private readonly IConnectionModel _basestationConnected;
        private readonly IMessages _msg;
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        #endregion Fields

        #region Constructor

        public RemoveEnrolledUserCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _quatetroSerial = _containerProvider.Resolve<ISerialClass>();
            _basestationConnected = _containerProvider.Resolve<IConnectionModel>();
            _msg = _containerProvider.Resolve<IMessages>();
            _regionManager = rm;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        #endregion Constructor

   
        #region IRemoveEnrolledUserCommand Members
        //is command in state where it can execute
        public Boolean CanExecute(object parameter)
        {
            return true;
        }

        //notify any control of state change
        public event EventHandler CanExecuteChanged;

        public void Execute(object user)
        {
            try
            {
                if (user == null)
                    return;
                // Any other parameter type makes the cast throw; the catch below logs the error
                // and resets the cursor.
                ObservableCollection<IDbUser> localUserList =
                    user is ObservableCollection<IDbUser>
                        ? (ObservableCollection<IDbUser>)user
                        : new ObservableCollection<IDbUser>() { (IDbUser)user };

                var basestationDisconnected = false;

                // The wait cursor is reset on every exit after this point: on the disconnect
                // break, after the loop, and in the catch.
                CursorChanger.SetCursor(Cursors.Wait);
                var index = 0;
                 var ceListViewModel = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
                // The position of the first user is taken before any removal, so the selection can
                // be restored there later.
                if (localUserList.Count > 0)
                    index = ceListViewModel.IndexOf(localUserList.First());
                while (localUserList.Count > 0)
                {
                    var enrolledUser = localUserList.First();
                    // A learner with Remote "M" has no clicker, so it is removed locally without
                    // the base station; each clicker learner needs the base station connected.
                    basestationDisconnected = enrolledUser.Remote == "M";
                    // A user whose Remote is "M" is removed even when the base station is offline.
                    // Any other user needs a live connection.
                    if (basestationDisconnected || _basestationConnected.IsConnected)
                    {
                        enrolledUser.UserEnrolled = false;
                        ceListViewModel.Remove(enrolledUser);

                        //remove from selected list
                        var localList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("SelectedItems");
                        // The loop only ends because localUserList loses its first element. That
                        // happens here when localUserList is this same "SelectedItems" collection,
                        // and otherwise in the direct removal below.
                        if (localList.Contains(enrolledUser))
                            localList.Remove(enrolledUser);
                        else
                        {
                            localUserList.Remove(enrolledUser);
                        }
                        if (!basestationDisconnected)
                        {
                            var rc = _containerProvider.Resolve<IRemotesModel>();
                            // The user is already gone from the lists by this point. A Remote
                            // value that is not numeric makes Convert.ToInt16 throw, and the error
                            // is only logged.
                            var macID = rc.CodeFileObject.getMacID(rc.CodeFileObject.RL, Convert.ToInt16(enrolledUser.Remote));
                            _quatetroSerial.Unenroll(macID); // remove from reader		
                            if (ceListViewModel.Count == 0)
                                _quatetroSerial.RemoteKeepAliveTimer_Dispose(); // if no student,stop reader loop timesr		
                        }
                        var vm = _containerProvider.Resolve<IUserViewModel>();
                        // An empty enrolled list clears the group name. Otherwise a group named
                        // "LAST GROUP", in any case, becomes "UNTITLED".
                        if (ceListViewModel.Count == 0)
                        {
                            vm.GroupName = "";
                        }
                        else if (vm.GroupName.ToUpper() == "LAST GROUP")
                            vm.GroupName = "UNTITLED";

                    }
                    else
                    {
                        // Users removed before the disconnect stay removed; the rest remain
                        // enrolled.
                        CursorChanger.SetCursor(null);
                        WPFMessageBox.Show(_msg.getMessage("BaseStationDisconnectedMessage"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    }
                }
                CursorChanger.SetCursor(null);

                // The list refresh is skipped when the region, an active view, or an
                // EnrolledUsersView is missing.
                if (!_regionManager.Regions.ContainsRegionWithName("EnrolledUser-UserRegion")) 
                    return;
                var views = _regionManager.Regions["EnrolledUser-UserRegion"].ActiveViews;
                if (!views.Any())
                    return;
                var viewName = views.ToList()[0];
                if (!viewName.ToString().Contains("EnrolledUsersView"))    // Get active view and verify that it is Enrolled User
                    return;
                var view = viewName as EnrolledUsersView;
                if (view == null)
                    return;
                view.EnrolledUserListView.Items.Refresh();
                // Example: the first removed user was at index 3. If 5 items remain, index 3 is
                // selected again; if 2 remain, index 0 is selected.
                if (view.EnrolledUserListView.Items.Count <= 0)
                    return;
                // Restore to original or last selected index
                view.EnrolledUserListView.SelectedIndex = view.EnrolledUserListView.Items.Count >= (index + 1) ? index : 0;   
            }
            catch (Exception exp)
            {
                // The cursor is reset here too, because the exception may occur while the wait
                // cursor is shown.
                CursorChanger.SetCursor(null);
                _customLogger.LogException(exp);
            }

        }

        #endregion IRemoveEnrolledUserCommand Members
    }
}
