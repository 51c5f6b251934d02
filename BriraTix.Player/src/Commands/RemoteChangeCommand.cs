/*
 * Reassigns a handheld remote to an enrolled user through a modal popup. Execute opens the popup,
 * stores the user's current friendly remote number and its MAC id, starts identify binding on the
 * serial link and arms a one-shot threading timer. Each tick runs ChangeRemote, which takes one
 * reply from the serial queue, maps it to a friendly number, and then reports the remote as taken,
 * moves the user onto it, or reports it unknown. The tick then re-arms itself until the port
 * closes or the stop flag is set. While the dialog is open the player's answering timer is
 * disposed, and binding is turned off once the dialog closes.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Newtonsoft.Json;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BriraTix.Player.Commands { 

    public class RemoteChangeCommand : IRemoteChangeCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ISerialClass _quatetroSerial;
        private readonly IPlayerViewModel _playerViewModel;
        private readonly IConnectionModel _baseStationConnected;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;

        /// <summary>
        /// The user whose remote is being changed, which is the first entry of the list passed to
        /// Execute.
        /// </summary>
        private IEnrolledUser? _userSelected;
        /// <summary>
        /// Friendly number of the user's current remote. After a successful move it becomes the new
        /// number, so a second press in the same popup moves the user on from the latest remote.
        /// </summary>
        private int _oldremoteint;
        /// <summary>
        /// MAC id of the remote the user holds now, looked up from _oldremoteint. Once a move
        /// succeeds, ChangeRemote uses it to switch that remote off.
        /// </summary>
        private string? _globalremoteidstr;
        private System.Threading.Timer? _updateTimer;
        /// <summary>
        /// Set by a successful move, so that the new remote gets SingleSetAnswerRed after the short
        /// pause near the end of ChangeRemote.
        /// </summary>
        private bool _isSetAnswerRed;
        /// <summary>
        /// Checked by UpdateCallback before it re-arms. StartBinding and Execute clear it, and
        /// StopTimer sets it.
        /// </summary>
        private bool _isStopTimer;

        private readonly IWebViewControlService _webViewControlService;

        #region Message Block
        /// <summary>
        /// Each message is fetched from the message file on first read and then reused. A null
        /// result is not cached, so it is fetched again on the next read.
        /// </summary>
        private string? _registrationInformation;
        private string RegistrationInformation
        {
            get
            {
                return _registrationInformation ??= _msgFile.getMessage("RegistrationInformation");
            }
        }

        private string? _baseStationDisconnectedMessage;
        private string BaseStationDisconnectedMessage
        {
            get
            {
                return _baseStationDisconnectedMessage ??= _msgFile.getMessage("BaseStationDisconnectedMessage");
            }
        }
        private string? _remoteAlreadyAssignedMessage;
        private string RemoteAlreadyAssignedMessage
        {
            get
            {
                return _remoteAlreadyAssignedMessage ??= _msgFile.getMessage("RemoteAlreadyAssignedMessage");
            }
        }

        private string? _remoteAssignedMessage;
        private string RemoteAssignedMessage
        {
            get
            {
                return _remoteAssignedMessage ??= _msgFile.getMessage("RemoteAssignedMessage");
            }
        }

        private string? _remoteNotFoundMessage;
        private string RemoteNotFoundMessage
        {
            get
            {
                return _remoteNotFoundMessage ??= _msgFile.getMessage("RemoteNotFoundMessage");
            }
        }

        private string? _genericErrorMessage;
        private string GenericErrorMessage
        {
            get
            {
                return _genericErrorMessage ??= _msgFile.getMessage("GenericErrorText");
            }
        }
        #endregion Message Block

        public RemoteChangeCommand(IContainerProvider containerProvider, IPlayerViewModel playerViewModel, ISerialClass serialClass, 
            IConnectionModel connectionModel, IMessages messages, ICustomLogger customLogger, IWebViewControlService webViewControlService)
        {
            _containerProvider = containerProvider;
            _playerViewModel = playerViewModel;
            _quatetroSerial = serialClass;
            _baseStationConnected = connectionModel;
            _msgFile = messages;
            _customLogger = customLogger;
            _webViewControlService = webViewControlService;
        }

        public event EventHandler? CanExecuteChanged;

        /// <summary>
        /// ChangeRemote raises UpdatingUserInCP when it sends a user update to the web view, which
        /// blocks a new change while that update is pending.
        /// </summary>
        public bool CanExecute(object? parameter)
        {
            if (_playerViewModel.UpdatingUserInCP) return false;
            return true;
        }

        /// <summary>
        /// A null argument, a non-list argument or an empty list returns without effect. When the
        /// base station is disconnected, a message box is shown instead of the popup.
        /// </summary>
        public void Execute(object? user)
        {
            try 
            {
                if (user == null) return;
                // Cleared first, so the timer armed by this popup is allowed to re-arm itself.
                _isStopTimer = false;
                if (user is not IEnrolledUserList userList) return;
                if (userList.Count <= 0) return;
                _userSelected = userList.First(); // first person selected
                if (_baseStationConnected.IsConnected)
                {
                    _customLogger.Log("QUATETRO tracker -- Setup change remote view dialog.", Category.Debug, Priority.Low);
                    Mouse.OverrideCursor = Cursors.Wait;
                    // Clears presses queued before the popup opened, so they are not taken as the
                    // new remote.
                    _quatetroSerial.Port_ClearBuffer();
                    _playerViewModel.IsCloseButtonEnabled = true;
                    _playerViewModel.StatusTopLeftDisplayRemote = true;
                    // Owner is the active window, or null when no window is active.
                    Window? win = new()
                    {
                        Content = new ChangePopupView(_containerProvider.Resolve<IPlayerViewModel>()),
                        SizeToContent = SizeToContent.WidthAndHeight,
                        WindowStyle = WindowStyle.None,
                        ResizeMode = ResizeMode.NoResize,
                        AllowsTransparency = true,
                        Background = Brushes.Transparent,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Owner = Application.Current.Windows.Cast<Window>()!.SingleOrDefault(x => x.IsActive),
                        Name = "RemoteChange"
                    };

                    // The handler removes itself on the first close event, so a later popup's
                    // close event cannot reach this window.
                    EventHandler? handler = null;
                    handler = delegate
                    {
                        _containerProvider.Resolve<IPlayerViewModel>().CloseChangePopupViewEvent -= handler;
                        if (win == null) return;
                        _customLogger.Log("QUATETRO tracker -- Close change remote view.", Category.Debug, Priority.Low);
                        win.Close();
                    };
                    _containerProvider.Resolve<IPlayerViewModel>().CloseChangePopupViewEvent += handler;

                    // The connection is checked again. If it has dropped since the first check,
                    // the popup opens without binding, timer or user details.
                    if (_baseStationConnected.IsConnected)
                    {
                        _playerViewModel.PopupMsg = RegistrationInformation;
                        _playerViewModel.PopupFirstName = _userSelected!.FirstName;
                        _playerViewModel.PopupLastName = _userSelected.LastName;
                        _playerViewModel.ChangeRmtBackgroundColor = "DarkGray";
                        _playerViewModel.ChangeRmtForegroundColor = "DarkGray";
                        // A null Remote string converts to 0, and a non-numeric one throws, which
                        // the catch below reports.
                        _oldremoteint = Convert.ToInt32(_userSelected!.Remote);
                        IRemotesModel remoteModel = _containerProvider.Resolve<IRemotesModel>();
                        _globalremoteidstr = remoteModel.CodeFileObject.getMacID(remoteModel.CodeFileObject.RL!, _oldremoteint);
                        _playerViewModel.PopupRemoteId = "";
                        // Binding is started before the timer is armed, so the first tick, 250 ms
                        // later, can already find replies in the queue.
                        StartBinding();
                        SetTimerOn();
                    }
                    _customLogger.Log("QUATETRO tracker -- Open change remote view.", Category.Debug, Priority.Low);
                    Mouse.OverrideCursor = null;
                    // The player's answering timer reads the same queue, so it waits while the popup is open.
                    _playerViewModel.DisposePlayerAnsweringTimer();
                    // This call blocks until the close handler runs. Meanwhile ChangeRemote runs
                    // on thread-pool ticks.
                    win.ShowDialog();
                    // Binding ends with the popup: a press while it binds is taken as a new remote, which
                    // stops the link reading answers.
                    if (_quatetroSerial.IsCOMPortOpen) Binding_Off();
                    _playerViewModel.StartPlayerAnsweringTimer();
                }
                else _customLogger.LogMessageBox(BaseStationDisconnectedMessage, Category.Exception, Priority.Low);
            } 
            catch (Exception ex)
            {
                // Any failure during setup or while the dialog is open is logged, and the generic
                // error text is shown.
                _customLogger.LogExceptionDisplayCustomText(ex, GenericErrorMessage);
            }
        }

        /// <summary>
        /// Runs on a timer thread and returns at once when the queue is empty. Example: the user
        /// holds 12 and a remote whose friendly number is 30 is pressed. If no enrolled user holds
        /// "30", the user, the matching unanswered entry and the "LAST GROUP" entry move from 12 to
        /// 30, remote 12 is switched off, and _oldremoteint becomes 30. If exactly one user holds
        /// "30", only that user's name is shown. If two or more users hold it, the text stays
        /// blank. If the friendly number is 0, the not-found message is shown.
        /// </summary>
        private void ChangeRemote() 
        {
            if (_quatetroSerial.GetBufferQueue.Count <= 0) return;

            // Holds off port reading while one reply is handled. Both flags are restored near the
            // end of this method.
            _quatetroSerial.Read_Port = false;
            _quatetroSerial.ProcessInProgress = true;

            // Binding is stopped before the dequeue, so no further press is bound while this one
            // is handled.
            Binding_Off();

            IRemote_Answer? reply = _quatetroSerial.iremoveItemFromQueue();
            if (reply == null) return;

            // Stops the shared popup timer and disables closing until handling ends.
            _containerProvider.Resolve<IPlayerPopupTimer>().stop();
            _playerViewModel.IsCloseButtonEnabled = false;
            CursorChanger.SetCursor(Cursors.Wait);

            IRemote_Answer remote = (reply);
            // getFriendly maps the hardware RemoteID to its friendly number. This code treats 0 as
            // a remote missing from the list.
            int newremoteint = _containerProvider.Resolve<IRemotesModel>().CodeFileObject.getFriendly(_containerProvider.Resolve<IRemotesModel>().CodeFileObject.RL!, remote.RemoteID);
            // get new remote id
            string newremote = remote.RemoteID;
            _quatetroSerial.CurrentRemote = newremote;
            // get mac id for the old remote
            _globalremoteidstr = _containerProvider.Resolve<IRemotesModel>().CodeFileObject.getMacID(_containerProvider.Resolve<IRemotesModel>().CodeFileObject.RL!, _oldremoteint);
            _playerViewModel.PopupRemoteId = "";
            string newpopupmsg = " ";
            string fname = " ";
            string lname = " ";
            if (newremoteint != 0)
            {
                // Compares the Remote strings of enrolled users with the new friendly number as
                // text.
                List<IDbUser> res = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Where(p => p.Remote == newremoteint.ToString()).ToList();
                if (res.Count() == 1)
                {
                    IDbUser assignedUser;
                    assignedUser = res.First();
                    fname = assignedUser.FirstName;
                    lname = assignedUser.LastName;
                    newpopupmsg = RemoteAlreadyAssignedMessage;
                }
                else if (res.Any() == false)
                {
                    newpopupmsg = RemoteAssignedMessage;
                    string remoteNumber = _userSelected!.Remote;
                    // Only the first unanswered entry that still carries the old number is
                    // updated.
                    List<IEnrolledUser> matchingUnansweredUsers = _playerViewModel.UnansweredUserList.Where(p => p.Remote == remoteNumber).ToList();
                    if (matchingUnansweredUsers.Any()) {
                        matchingUnansweredUsers.First().Remote = newremoteint.ToString();
                    }
                    _userSelected.Remote = newremoteint.ToString();
                    _userSelected.RemoteBattery = remote.RemoteBattery;
                    // Blocks CanExecute while the web view applies the update.
                    _playerViewModel.UpdatingUserInCP = true;
                    _webViewControlService.UpdateUser(_userSelected.Id, new()
                    {
                        RemoteId = newremoteint.ToString(),
                        BatteryLevel = remote.RemoteBattery,
                        Active = true
                    });
                    // The group name is matched without regard to case. The block is skipped when
                    // the group's first entry has UserRemote "M" in either case.
                    List<IDbGroup> lg = (_containerProvider.Resolve<IGroupList>("GroupList") as ObservableCollection<IDbGroup>)!
                        .Where(p => p.GroupName.ToUpper() == "LAST GROUP".ToUpper()).ToList();
                    if (lg.Any() && lg.First().UserRemote.ToUpper() != "M")
                    {
                        // Only the entry holding the old number moves to the new one. Every group
                        // member is then rebuilt from "UserList" by StudentNumber and given the
                        // group's remote value. First throws if a student is missing, which ends
                        // in UpdateCallback's catch.
                        var oldRemoteEntry = lg.FirstOrDefault(p => p.UserRemote == _oldremoteint.ToString());
                        if (oldRemoteEntry != null)
                        {
                            oldRemoteEntry.UserRemote = newremoteint.ToString();
                        }
                        ObservableCollection<IDbUser> userList = new();
                        foreach (IDbGroup userlg in lg)
                        {
                            IDbUser first = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
                                .Where(p => p.StudentNumber == userlg.StudentNumber).First();
                            first.Remote = userlg.UserRemote;
                            userList.Add(first);
                        }
                        // Replaces the stored group with the rebuilt member list.
                        _containerProvider.Resolve<IGroupList>("GroupList").UpdateGroup("LAST GROUP", userList);
                    }
                    fname = _playerViewModel.PopupFirstName;
                    lname = _playerViewModel.PopupLastName;

                    // Turns off the old remote by its MAC id now that the user has moved.
                    _quatetroSerial.CurrentRemote = _globalremoteidstr!;
                    _quatetroSerial.Remote_SingleSetOff(_globalremoteidstr!);
                    _isSetAnswerRed = true;
                    _playerViewModel.StatusTopLeftDisplayRemote = false;
                    _playerViewModel.PopupRemoteId = newremoteint.ToString();
                    _quatetroSerial.Port_ClearBuffer();
                    // The refresh runs synchronously on the UI thread, because this method runs on
                    // a timer thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { _playerViewModel.EnrolledUsersCollectionView.Refresh(); }));
                    // From here on, the new remote counts as the user's current one for later
                    // presses in this popup.
                    _oldremoteint = newremoteint;
                }
            }
            else if (newremoteint == 0)
            {
                newpopupmsg = RemoteNotFoundMessage;
                _playerViewModel.PopupMsg = newpopupmsg;
                fname = _playerViewModel.PopupFirstName;
                lname = _playerViewModel.PopupLastName;
                // Keeps the not-found text on screen for 4 s before switching off the unknown
                // remote through the base station's MAC id.
                Thread.Sleep(4000);
                _quatetroSerial.CurrentRemote = newremote;
                _quatetroSerial.RF_Remote_singleSetOff(_quatetroSerial.BS_MacID!, newremote);
            }
            // All branches end here. The popup colours change from the DarkGray set in Execute to
            // show a result.
            _playerViewModel.PopupMsg = newpopupmsg;
            _playerViewModel.PopupFirstName = fname;
            _playerViewModel.PopupLastName = lname;
            _playerViewModel.ChangeRmtBackgroundColor = "White";
            _playerViewModel.ChangeRmtForegroundColor = "RoyalBlue";
            _quatetroSerial.Port_ClearBuffer();
            // Other remotes are switched off only when nothing is left queued after the clear.
            if (_quatetroSerial.GetBufferQueue.Count <= 0) { _quatetroSerial.SingleSetOffOtherRemotes(); }
            // 250 ms before the answer-red signal and 2 s before reading resumes. A handled press
            // therefore blocks the timer thread for at least 2.25 s, or 6.25 s for an unknown
            // remote.
            Thread.Sleep(250);
            if (_isSetAnswerRed)
            {
                _isSetAnswerRed = false;
                _quatetroSerial.SingleSetAnswerRed(remote.RemoteID);
            }
            Thread.Sleep(2000);
            _quatetroSerial.Read_Port = true;
            Console.WriteLine("Connectionobj.SerialObject.Read_Port: {0}", _quatetroSerial.Read_Port);
            _quatetroSerial.ProcessInProgress = false;
            // The current remote is cleared and binding restarts, ready for the next press in the
            // same popup.
            _quatetroSerial.CurrentRemote = string.Empty;
            StartBinding();
            _playerViewModel.IsCloseButtonEnabled = true;
            CursorChanger.SetCursor();
        }

        public void StartBinding() 
        {
            // Also clears the stop flag, so restarting binding lets the timer re-arm again.
            _isStopTimer = false;
            _quatetroSerial.StartIdentifyBinding();
        }
        public void Binding_Off() { _quatetroSerial.StopIdentifyBinding(); }
        /// <summary>
        /// A one-shot timer with an infinite period. Only UpdateCallback schedules the next tick,
        /// after ChangeRemote returns, so ticks never overlap.
        /// </summary>
        public void SetTimerOn()
        {
            _updateTimer = new System.Threading.Timer(
            callback: new TimerCallback(UpdateCallback),
            state: null,
            dueTime: 250, // Start after 250ms
            period: Timeout.Infinite);
        }

        /// <summary>
        /// Re-arms after 20 ms while the port is open and the stop flag is clear, and stops the
        /// timer otherwise. The catch does not re-arm, so polling ends after an exception, with the
        /// cursor and close button restored.
        /// </summary>
        private void UpdateCallback(object? state)
        {
            try
            {
                ChangeRemote();
                if (_quatetroSerial.IsCOMPortOpen && _updateTimer != null && !_isStopTimer) 
                {
                    _updateTimer.Change(dueTime: 20, period: Timeout.Infinite);
                }
                else 
                { 
                    StopTimer(); 
                }
            }
            catch (Exception exc)
            {
                CursorChanger.SetCursor();
                _playerViewModel.IsCloseButtonEnabled = true;
                _customLogger.LogException(exc);
            }
        }

        public void StopTimer()
        {
            // The flag is set before disposal, so a callback already running does not re-arm.
            _isStopTimer = true;
            ManualResetEvent doneEvent = new(false);
            if (_updateTimer == null) return;
            // The event is signalled once pending callbacks finish, and the wait is capped at 500
            // ms.
            _updateTimer.Dispose(doneEvent);
            doneEvent.WaitOne(TimeSpan.FromMilliseconds(500));
        }
    }
}
