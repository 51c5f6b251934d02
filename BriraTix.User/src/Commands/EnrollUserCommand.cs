/*
 * Marks a user as enrolled in the current session and puts them at the head of the shared
 * "UsersEnrolledList" collection, then clears the enroll view's selection, runs its cancel command
 * and runs the badge registration command. Afterwards it settles the session group name on the
 * user view model: "UNTITLED" by default, or "Last Group" when the enrolled list matches the
 * stored last-group entries. Every collaborator is resolved from the container on each call, and
 * exceptions are logged instead of rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class EnrollUserCommand : IEnrollUserCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IContainerProvider _containerProvider;

        public EnrollUserCommand(IContainerProvider containerProvider)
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
                // A parameter that is not an IDbUser throws here and is only logged; a null
                // parameter passes the cast and returns before anything changes.
                var selectedUser = (IDbUser)userenrolled;
                if (selectedUser == null)
                    return;
                selectedUser.UserEnrolled = true;
                ObservableCollection<IDbUser> enrolUsers = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
                // An empty list means this is the first user of the session, so the remotes
                // keep-alive timer is started only then.
                if (enrolUsers.Count == 0)
                {
                    _containerProvider.Resolve<ISerialClass>().StartRemotesKeepAliveTimer();
                }
                // Inserting at index 0 keeps the newest enrolled user at the top of the list.
                enrolUsers.Insert(0, selectedUser);

                var evm = _containerProvider.Resolve<IEnrollUserViewModel>();
                evm.UserSelected = null;
                evm.CancelEnrollViewCommand.Execute(null);

                _containerProvider.Resolve<IBadgeRegistrationViewCommand>().Execute(null);

                var uvm = _containerProvider.Resolve<IUserViewModel>();

                // Both an empty name and a leftover "Last Group" name in any letter case become
                // "UNTITLED"; the check further down may restore "Last Group".
                if (uvm.GroupName == "")
                {
                    uvm.GroupName = "UNTITLED";
                }
                else if ((uvm.GroupName.ToUpper() == "LAST GROUP"))
                {
                    uvm.GroupName = "UNTITLED";
                }

                // Matches "LAST GROUP" entries in any letter case; unless they match the enrolled
                // list, GroupName keeps the value set above.
                var groups = ((ObservableCollection<IDbGroup>)_containerProvider.Resolve<IGroupList>("GroupList")).Where(p => p.GroupName.ToUpper() == ("LAST GROUP".ToUpper()));
                var recentGroups = groups as IList<IDbGroup> ?? groups.ToList();

                if (!recentGroups.Any()) return;

                // Stays true only if every last-group entry's StudentNumber appears in the
                // enrolled list; the first entry with no match sets it false and stops the loop.
                bool bAllMembersFound = false;

                foreach (var group in recentGroups)
                {
                    if (enrolUsers.Where(p => p.StudentNumber == group.StudentNumber).Any())
                    {
                        bAllMembersFound = true;
                        continue;
                    }
                    bAllMembersFound = false;
                    break;
                }

                // The session is the last group again only when it holds exactly its members.
                if (bAllMembersFound)
                {
                    // Example: last-group entries for students 1, 2 and 3 with enrolled users 1, 2
                    // and 3 give 3 == 3, so the name becomes "Last Group"; enrolled users 1, 2, 3
                    // and 4 give 4 != 3 and leave "UNTITLED".
                    int nNumberOfUserMembersEnrolled = enrolUsers.Count();
                    int nNumberOfGroupMembers = recentGroups.Count();
                    if (nNumberOfUserMembersEnrolled == nNumberOfGroupMembers)
                        uvm.GroupName = "Last Group";
                }
            }
            catch (Exception exc)
            {
                _customLogger.LogException(exc);
            }
        }
    }
}
