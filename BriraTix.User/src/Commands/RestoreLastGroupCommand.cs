/*
 * Restores the group saved under the reserved name "Last Group", in either mouse mode or clicker
 * mode. The group list is filtered to that group's rows, each carrying a student number and a
 * remote, and the first row's remote decides the mode. In mouse mode the current enrollment is
 * cleared and the first member is enrolled through the view model's mouse command. In clicker
 * mode, with the base station connected, members not yet enrolled are handed to the view model's
 * remote-group restore command. Exceptions are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;

namespace BriraTix.User.Commands
{
    public class RestoreLastGroupCommand : IRestoreLastGroupCommand, ICommand
    {
        private readonly IConnectionModel _basestationConnected;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IContainerProvider _containerProvider;
        private readonly IUserViewModel _viewModel;

        public RestoreLastGroupCommand(IContainerProvider containerProvider, IUserViewModel vm)
        {
            _containerProvider = containerProvider;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _viewModel = vm;
            _basestationConnected = _containerProvider.Resolve<IConnectionModel>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                _customLogger.Log("QUATETRO tracker -- Restore last group.", Category.Debug, Priority.Medium);

                // Rows match by upper-casing the name. The resolved group list must be an
                // ObservableCollection of IDbGroup, or the cast throws and the catch logs it.
                IEnumerable<IDbGroup> lastGroup = ((System.Collections.ObjectModel.ObservableCollection<IDbGroup>)_containerProvider.Resolve<IGroupList>("GroupList")).Where(p => p.GroupName.ToUpper() == "LAST GROUP");

                // Materialises the filter once, so the later Any, First and foreach calls don't
                // re-run the query over the group list.
                IList<IDbGroup> userGroupsList = lastGroup as IList<IDbGroup> ?? lastGroup.ToList();

                if (!userGroupsList.Any())
                    return;

                IDbGroup group = userGroupsList.First();

                var usersEnrolledList = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList");
                var userList = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UserList");

                // A stored remote of "M", in any case, in the first row means the group was saved
                // for mouse play.
                if (group.UserRemote.ToUpper() == "M")
                {
                    var confirmFlag = false;

                    // Confirmation is asked only when someone is enrolled. With nobody enrolled
                    // the restore goes ahead without asking.
                    if (usersEnrolledList.Count > 0)
                    {
                        if (WPFMessageBox.Show(_msgFile.getMessage("UsersUnEnrollConfirm"),
                            @"", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            confirmFlag = true;
                        }
                    }
                    else if (usersEnrolledList.Count <= 0)
                    {
                        confirmFlag = true;
                    }

                    if (!confirmFlag)
                        return;

                    // First throws if no user in UserList has the first row's student number, and
                    // the catch then ends the restore.
                    IDbUser remoteUser = userList.Where(p => p.StudentNumber == userGroupsList.First().StudentNumber).First();

                    remoteUser.Remote = group.UserRemote;

                    // Existing enrollments are removed and the shared enrolled list emptied before
                    // the mouse user is enrolled.
                    _containerProvider.Resolve<IRemoveEnrolledUserCommand>().Execute(usersEnrolledList);
                    usersEnrolledList.Clear();

                    _viewModel.EnrollMouseUserCommand.Execute(remoteUser);

                    _containerProvider.Resolve<IAppState>().PlayMode = "MOUSE";
                    _containerProvider.Resolve<IUserViewModel>().GroupName = "Last Group";
                }
                else
                {
                    if (_basestationConnected.IsConnected)
                    {
                        var confirmFlag = false;
                        // Only a current mouse enrollment needs a confirmation and an unenroll,
                        // judged by the first enrolled user's remote. Clicker users who are
                        // already enrolled stay enrolled and are skipped in the loop below.
                        if (usersEnrolledList.Count > 0 && usersEnrolledList.First().Remote?.ToUpper() == "M")
                        {
                            if (WPFMessageBox.Show(_msgFile.getMessage("UsersUnEnrollConfirm"),
                            @"", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                confirmFlag = true;
                                _containerProvider.Resolve<IRemoveEnrolledUserCommand>().Execute(usersEnrolledList);
                                usersEnrolledList.Clear();
                            }
                        }
                        else {
                            confirmFlag = true;
                        }
              
                        if (!confirmFlag)
                            return;

                        // Play mode switches to clicker before the restore dialog opens.
                        _containerProvider.Resolve<IAppState>().PlayMode = "CLICKER";

                        System.Collections.ObjectModel.ObservableCollection<IDbUser> groupUsers = [];
                        // Example: rows for students A, B and C with A already enrolled yield a
                        // list of B and C. Each is given its saved remote before the restore
                        // dialog starts, and First throws if a student is missing from UserList.
                        foreach (IDbGroup item in userGroupsList)
                        {
                            if (!usersEnrolledList.Where(p => p.StudentNumber == item.StudentNumber).Any())
                            {
                                IDbUser userObject = userList.Where(p => p.StudentNumber == item.StudentNumber).First();
                                userObject.Remote = item.UserRemote;
                                groupUsers.Add(userObject);
                            }
                        }
                        _viewModel.RestoreRemoteGroupViewCommand.Execute(groupUsers);
                    }
                    else
                    {
                        // Remotes can't be bound without the base station, so only a warning is
                        // shown and nothing changes.
                        WPFMessageBox.Show(_msgFile.getMessage("BaseStationDisconnectedMessage"), "", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
