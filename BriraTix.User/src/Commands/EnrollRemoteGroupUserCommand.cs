/*
 * Enrolls one user from a restored remote group. Execute marks the user enrolled, starts the
 * remotes keep-alive timer when the user is the first entry in UsersEnrolledList, and moves the
 * user from RestoreRemoteGroupList to the enrolled list. It then updates the group name. Last, it
 * refreshes the enrolled-user list in the popup if the first active view is a
 * RestoreRemoteGroupView.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands;

public class EnrollRemoteGroupUserCommand : IEnrollRemoteGroupUserCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public EnrollRemoteGroupUserCommand(IContainerProvider containerProvider, IRegionManager rm)
    {
        _containerProvider = containerProvider;
        _regionManager = rm;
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
            var user = (IDbUser)userenrolled;
            if (user == null)
                return;

            user.UserEnrolled = true;

            // The count is checked before the add, so the timer starts only for the first enrolled
            // user: a count of 0 starts it and a count of 1 does not.
            if (_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Count == 0)
                _containerProvider.Resolve<ISerialClass>().StartRemotesKeepAliveTimer();

            _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Add(user);
            var restoreRemoteGroupList =
                _containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList");
            restoreRemoteGroupList.Remove(user);

            var userViewModel = _containerProvider.Resolve<IUserViewModel>();
            if (!restoreRemoteGroupList.Any())
            {
                // Counts GroupList entries named "Last Group" in any letter case. If the enrolled
                // count equals that number, the group name becomes "Last Group", and the restore
                // view is then closed.
                var count = (from p in (ObservableCollection<IDbGroup>)_containerProvider.Resolve<IGroupList>("GroupList")
                    where p.GroupName.ToUpper() == "LAST GROUP".ToUpper()
                    select p.GroupName).Count();
                if (_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Count == count)
                    userViewModel.GroupName = "Last Group";
                _containerProvider.Resolve<IRestoreRemoteGroupViewModel>().CancelRestoreGroupViewCommand
                    .Execute(null);
            }
            else if (userViewModel.GroupName == "")
            {
                userViewModel.GroupName = "UNTITLED";
            }

            var views = _regionManager.Regions["CPRegionName"].ActiveViews;
            // The first active view is matched by the text of its type name before the cast, and
            // the null-conditional skips the refresh if the cast fails.
            if (views.Any() && views.ToList()[0].ToString().Contains("RestoreRemoteGroupView"))
                (views.ToList()[0] as RestoreRemoteGroupView)?.EnrolledUserListView.Items.Refresh();
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }
}
