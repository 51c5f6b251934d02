/*
 * Resets remotes by one of two paths, chosen from the enrolled-user list registered in the
 * container under "UsersEnrolledList". If there are no enrolled users, or only one whose Remote is
 * "M" in any case, it powers off all remotes through ISerialClass and waits four seconds under a
 * wait cursor. Otherwise it asks for confirmation. On Yes, it unenrolls by MAC address each remote
 * in the code file's RL list whose RemoteNumber matches no enrolled user's Remote. The override
 * cursor is cleared on both the success and the failure path.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Remotes.Commands
{
    public class RemoteResetCommand : IRemoteResetCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgfile;
        private readonly IRemotesModel _remoteobj;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// Resolves the logger, remotes model and messages once. A failure is shown in a message
        /// box and is logged only if the logger was already resolved.
        /// </summary>
        public RemoteResetCommand(IContainerProvider containerProvider)
        {
            try
            {
                _containerProvider = containerProvider;
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
                _remoteobj = _containerProvider.Resolve<IRemotesModel>();
                _msgfile = _containerProvider.Resolve<IMessages>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger?.LogException(ex);
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object param)
        {
            return true;
        }

        public void Execute(object param)
        {
            try
            {
                ISerialClass _serialClass = _containerProvider.Resolve<ISerialClass>();

                bool isSingleUserExist = false;

                // This is a named registration, so it returns the collection registered as
                // "UsersEnrolledList".
                var usersEnrolled = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList");

                // For example, a single user with Remote "m" becomes "M" after ToUpper and selects
                // the power-off path. A null Remote gives null through ?. and does not match.
                if (usersEnrolled.Count == 1 && usersEnrolled[0].Remote?.ToUpper() == "M")
                {
                    isSingleUserExist = true;
                }

                // A count is never negative, so the first test only means the list is empty.
                if (usersEnrolled.Count <= 0 || isSingleUserExist)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    _serialClass.PowerOffAllRemotes();
                    Thread.Sleep(4000);
                }
                else if (WPFMessageBox.Show(_msgfile.getMessage("ResetCommandMsgText"), "", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    // For example, if the enrolled users have Remote "1" and "3" and RL holds
                    // remotes 1, 2 and 3, only remote 2 is unenrolled. A non-numeric Remote such
                    // as "M" makes Convert.ToInt32 throw, which ends the loop in the catch.
                    foreach (var r in _remoteobj.CodeFileObject.RL.Where(
                                                                                l => _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList").All(
                                                                                    d => Convert.ToInt32(d.Remote) != l.RemoteNumber)).Select(c => new { c }))
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        _containerProvider.Resolve<ISerialClass>().Unenroll(r.c.MacAddress);
                    }
                }
                // Covers both paths that set the wait cursor, and the No answer, which leaves it
                // unset.
                if (Mouse.OverrideCursor != null) Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                if (Mouse.OverrideCursor != null) Mouse.OverrideCursor = null;
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
