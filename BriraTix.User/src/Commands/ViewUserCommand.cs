/*
 * Handles a click on a user in the user list by either recording that user as the facilitator or
 * starting to enroll them with a handheld remote. In mouse play mode it hands the user to a
 * mouse-enroll command. Otherwise it opens a child window showing the enroll view, sends a
 * start-binding command to the base station through the serial object and starts a one-shot 250 ms
 * timer that polls the serial answer queue. Each tick takes one remote answer and does one of
 * three things: it rejects a remote that an enrolled user already holds, it turns off a remote
 * whose friendly number is 0, or it gives the remote to the selected user and runs the enroll-user
 * command on the UI thread. The `_stopTimer` flag and the serial `Read_Port` and `CurrentRemote`
 * values are shared between the UI calls and the timer thread, and closing the child window stops
 * binding and the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    /// <summary>
    /// `CanExecute` always returns true, and nothing in this class raises `CanExecuteChanged`.
    /// </summary>
    public class ViewUserCommand : IViewUserCommand
    {
        #region Private properties
        private readonly IConnectionModel _basestationConnected;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ISerialClass _quatetroSerial;
        private readonly IContainerProvider _containerProvider;
        private readonly IEnrollUserViewModel _viewModel;
        /// <summary>
        /// Null until the matching property below is first read, then cached.
        /// </summary>
        private string _disconnectedBaseStationMessage;
        /// <summary>
        /// One-shot timer that each tick re-arms only after its work is done, so two ticks of this
        /// timer never run at the same time.
        /// </summary>
        private System.Threading.Timer _enrollTimerObject;
        private string _mouseModeInformation;
        /// <summary>
        /// Its `Closed` event is wired to `StopEnrolling`, so closing the window ends binding.
        /// </summary>
        private Window? _objChildWindow;
        /// <summary>
        /// Created on the UI thread in each tick that finds an answer, and shown again after that
        /// answer is handled.
        /// </summary>
        private CloseButtonHider? _objHideorShowCloseButton;
        private string? _remoteAssignedErrorMessage;
        private string? _remoteNotSetupInformation;
        /// <summary>
        /// Set true once a remote has been assigned or the timer is closed; `EnrollTimer` reads it
        /// after each tick to decide whether to re-arm or dispose.
        /// </summary>
        private bool _stopTimer;
        /// <summary>
        /// The argument of the last `Execute` call cast to `IDbUser`, or null when it is some other
        /// type.
        /// </summary>
        private IDbUser? _userToEnroll;
        #endregion

        #region Constructors
        public ViewUserCommand(IContainerProvider containerProvider, IRegionManager rm, IEnrollUserViewModel vm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _viewModel = vm;

            _quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _quatetroSerial = _containerProvider.Resolve<ISerialClass>();
            _basestationConnected = _containerProvider.Resolve<IConnectionModel>();
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// `??=` fetches the text from the messages source on first use and caches it; if
        /// `getMessage` returns null, the lookup runs again on the next read.
        /// </summary>
        private string DisconnectedBaseStationMessage => _disconnectedBaseStationMessage ??= _msgFile.getMessage("DisconnectedBaseStationMessage");
        private string RemoteNotSetupInformation => _remoteNotSetupInformation ??= _msgFile.getMessage("RemoteNotSetupInformation");
        private string RemoteAssignedErrorMessage => _remoteAssignedErrorMessage ??= _msgFile.getMessage("RemoteAlreadyAssignedMessage");
        public string MouseModeInformation => _mouseModeInformation ??= _msgFile.getMessage("MouseModeInformation");
        public bool CanExecute(object parameter) => true;

        public event EventHandler? CanExecuteChanged;

        // Execute method - decides what to do depending on available remotes and play mode
        public void Execute(object? usertoenroll)
        {
            // Drops any stale serial answers before branching, so that an earlier press is not
            // taken as this user's remote.
            _quatetroSerial.GetBufferQueue.Clear();
            _quatetroSerial.Port_ClearBuffer();
            IUserViewModel uvm = _containerProvider.Resolve<IUserViewModel>();
            _userToEnroll = usertoenroll as IDbUser;

            // IF ENROLLING FACILITATOR:  
            if (uvm.NextClickIsEnrollingFacilitator)
            {
                uvm.FacilitatorUser = _userToEnroll;
                uvm.NextClickIsEnrollingFacilitator = false;
                return;
            }
            // NOT ENROLLING FACILITATOR
            if (_userToEnroll == null || _userToEnroll.UserEnrolled) return;

            // REGULAR ENROLLING SINGLE USER
            if (_containerProvider.Resolve<IAppState>().PlayMode.ToUpper() == "MOUSE")
            {
                if (uvm.EnrolledUsers.Any())
                {
                    MouseWarning(_userToEnroll);
                    return;
                }
                EnrollingCode(_userToEnroll);
                return;
            }
            // In clicker mode, a single enrolled user whose remote is "M" (any case) is the mouse
            // user and triggers the warning. For example, one user with remote "m" leads to
            // `MouseWarning`, while zero or two enrolled users go straight to enrolling.
            if (uvm.EnrolledUsers.Count == 1)
            {
                if (uvm.EnrolledUsers[0].Remote?.ToUpper() == "M")
                {
                    MouseWarning(_userToEnroll);
                    return;
                }
                else
                {
                    EnrollingCode(_userToEnroll);
                }
            }
            else
            {
                EnrollingCode(_userToEnroll);
            }
        }

        private void EnrollingCode(IDbUser user)
        {
            // These checks are repeated here because `MouseWarning` also calls this method after
            // changing state.
            if (user == null) return;
            if (user.UserEnrolled) return;
            if (_containerProvider.Resolve<IAppState>().PlayMode.ToUpper() == "MOUSE")
            {
                // Mouse users need no remote, so no window, binding or timer is started.
                _containerProvider.Resolve<IUserViewModel>().EnrollMouseUserCommand.Execute(user);
                return;
            }

            // Stored so that the timer tick can later read it and give it the pressed remote.
            _containerProvider.Resolve<IEnrollUserViewModel>().UserSelected = user;

            // Not MOUSE -> MANAGEMENT
            var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            showChildWindow.InitializeChildWindow(_containerProvider, 450, 420, true, WindowStyle.SingleBorderWindow);

            // The region holds a single view: any existing view is removed before a fresh
            // `EnrollUserView` is added.
            var cpregion = _regionManager.Regions["CPRegionName"];
            if (cpregion.Views.Any()) cpregion.Remove(cpregion.Views.First());

            cpregion.Add(_containerProvider.Resolve<EnrollUserView>());

            showChildWindow.PopupChildWindow(false);
            // Binding and the timer start only when the base station is connected; otherwise the
            // window just shows the disconnected message.
            if (_basestationConnected.IsConnected)
            {
                _viewModel.Msgs = "";
                EnrollStartBinding();
            }
            else
            {
                _viewModel.Msgs = DisconnectedBaseStationMessage;
            }
        }
        private void MouseWarning(IDbUser user)
        {
            // If the user cancels, nothing changes and the new user is not enrolled.
            var result = WPFMessageBox.Show(MouseModeInformation, "Question", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result != MessageBoxResult.OK) return;
            // On OK, the first user in "UsersEnrolledList" (the current mouse user) is removed and
            // play mode switches to CLICKER. `EnrollingCode` then takes the remote path because
            // `PlayMode` is no longer MOUSE.
            _containerProvider.Resolve<IUserViewModel>().ClickRemoveEnrolledUserCommand.Execute(_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").FirstOrDefault());
            _containerProvider.Resolve<IAppState>().PlayMode = "CLICKER";
            EnrollingCode(user);
        }
        private void objChildWindow_Closed(object sender, EventArgs e) => StopEnrolling();
        #endregion

        #region Enrolment methods
        // Enrolment -> START
        private void EnrollStartBinding()
        {
            try
            {
                // The child window is taken from the messages service, and its `Closed` event is
                // used to stop enrolling.
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
                if (_objChildWindow != null) _objChildWindow.Closed += objChildWindow_Closed;

                //Clear port buffer and collection objects           
                _quatetroSerial.Port_ClearBuffer();
                // The buffers are cleared again right before binding starts. Reading is turned on
                // and the timer started only after the start-binding command has been sent to the
                // base station's MAC ID.
                _quatetroSerial.GetBufferQueue.Clear();
                _quatetroSerial.RF_BaseStation_startBinding(_quatetroSerial.BS_MacID);
                _quatetroSerial.Read_Port = true;
                SetEnrollTimerOn();
            }
            catch (Exception ex)
            {
                // If any of these steps throws, the error is logged and the timer is not started.
                _customLogger.LogExceptionMessage(ex);
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
        #endregion

        #region Timer methods
        private void SetEnrollTimerOn()
        {
            _stopTimer = false;
            // The first tick fires after 250 ms, and `Timeout.Infinite` means it does not repeat
            // by itself.
            _enrollTimerObject = new System.Threading.Timer(EnrollTimer, null, 250, Timeout.Infinite);
        }

        private void CloseEnrollTimer()
        {
            try
            {
                if (_enrollTimerObject == null) return;
                // The flag is set before disposing, so a tick that checks it afterwards does not
                // try to re-arm.
                _stopTimer = true;
                _enrollTimerObject.Dispose();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It processes at most one queued answer, then re-arms for
        /// 250 ms after finishing, or closes the timer once `_stopTimer` is set.
        /// </summary>
        private void EnrollTimer(object? State)
        {
            Console.WriteLine("ViewUsercommand.EnrollTimer: START");
            EnrollUserRemote();
            if (!_stopTimer)
            {
                Console.WriteLine("ViewUsercommand.EnrollTimer: Re-Enabled");
                _enrollTimerObject.Change(250, Timeout.Infinite);
            }
            else
            {
                CloseEnrollTimer();
            }
        }
        #endregion

        #region Enrol Remote
        //  ENROLLING again Open Timer around enrolement method every 250Ms do not remove - used when the speed of serial buffer is faster than the UI thread
        private void EnrollUserRemote()
        {
            const string remoteNotSetupMsg = "ViewUsercommand.EnrollUserRemote: REMOTE NOT FOUND IN RFCODES.TXT";
            const string remoteFoundMsg = "ViewUsercommand.EnrollUserRemote: REMOTE FOUND IN RFCODES.TXT";
            const string enrollUserIfElseMsg = "ViewUsercommand.EnrollUserRemote: ENROLL THE USER";
            Console.WriteLine(DateTime.Now.TimeOfDay + "ViewUsercommand.EnrollUserRemote: START");
            try
            {
                // An empty queue changes nothing; the next tick polls again.
                if (_quatetroSerial.GetBufferQueue.Count <= 0)
                {
                    Console.WriteLine(DateTime.Now.TimeOfDay + "ViewUsercommand.EnrollUserRemote: END");
                    return;
                }
                // Reading is paused and processing flagged while this answer is handled, and the
                // cancel button is hidden.
                _quatetroSerial.Read_Port = false;
                _quatetroSerial.ProcessInProgress = true;
                _viewModel.CancelButtonVisible = "Hidden";

                //Hide the close button on the UI thread
                if (_objChildWindow != null) _objChildWindow.Dispatcher.BeginInvoke(new Action(() => { 
                    _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                    _objHideorShowCloseButton.Hide();
                }));
                
                //Remove one remote from buffer
                var remoteAnswer = _quatetroSerial.iremoveItemFromQueue();
                // A null answer ends this tick.
                if (remoteAnswer == null) return;
                _quatetroSerial.CurrentRemote = remoteAnswer.RemoteID;

                IRemotesModel remotesModel = _containerProvider.Resolve<IRemotesModel>();
                // Maps the raw remote ID to its friendly number using the `RL` list of the code
                // file object.
                var remoteFriendly = remotesModel.CodeFileObject.getFriendly(remotesModel.CodeFileObject.RL, remoteAnswer.RemoteID);

                var remoteAssigned = false;
                // A remote counts as taken when exactly one enrolled user's `Remote` string equals
                // the friendly number as text. For example, friendly 12 and a user with `Remote`
                // "12" give the "already assigned" message with that user's name.
                var currentRemotes = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Where(p => p.Remote == remoteFriendly.ToString()).ToList();
                if (currentRemotes.Count() == 1)
                {
                    var currentAssignedUser = currentRemotes.First();
                    remoteAssigned = true;
                    _viewModel.Msgs = RemoteAssignedErrorMessage + currentAssignedUser.FirstName + " " + currentAssignedUser.LastName;
                }
                
                // Remote not assigned
                if (!remoteAssigned)
                {
                    // A friendly number of 0 is handled as a remote that is not set up.
                    if (remoteFriendly == 0)
                    {
                        // Remote does not exist in RFCODES.TXT so turn off building and wait for new
                        Console.WriteLine(DateTime.Now.TimeOfDay + remoteNotSetupMsg);
                        _viewModel.Msgs = RemoteNotSetupInformation;
                        CursorChanger.SetCursor(System.Windows.Input.Cursors.Wait);
                        // Waits for the configured binding delay in milliseconds. The setting is
                        // converted to `Int16`, so a value above 32767 throws `OverflowException`,
                        // which the general handler below catches.
                        Thread.Sleep(Convert.ToInt16(_quatetroConfig.getConfigValue("//settings//bs_bindingdelay_time")));
                        // Sends the single set-off command for this remote ID, but only while the
                        // COM port is open.
                        if (_quatetroSerial.IsCOMPortOpen) _quatetroSerial.RF_Remote_singleSetOff_1Sec(_quatetroSerial.BS_MacID, remoteAnswer.RemoteID);
                        CursorChanger.SetCursor(null);
                        Thread.Sleep(2000);
                        // After the 2 s pause, other remotes are set off only if no further
                        // answers have arrived.
                        if (_quatetroSerial.GetBufferQueue.Count <= 0)
                        {
                            _quatetroSerial.SingleSetOffOtherRemotes();
                        }

                        Thread.Sleep(250);
                        if (_objChildWindow != null) _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (_objHideorShowCloseButton != null)
                                _objHideorShowCloseButton.Show();
                        }));

                        // Binding and reading restart and `_stopTimer` stays false, so the timer
                        // keeps polling for a different remote.
                        if (_quatetroSerial.IsCOMPortOpen) _quatetroSerial.RF_BaseStation_startBinding(_quatetroSerial.BS_MacID);
                        _quatetroSerial.Read_Port = true;
                    }
                    else
                    {
                        // Remote exists in RFCODES.TXT and Remote ID is to be enrolled for this user
                        Console.WriteLine(DateTime.Now.TimeOfDay + remoteFoundMsg);
                        CursorChanger.SetCursor(System.Windows.Input.Cursors.Wait);
                        var selectedUser = _containerProvider.Resolve<IEnrollUserViewModel>().UserSelected;
                        if (selectedUser != null)
                        {
                            // The selected user gets the friendly number as text, plus the battery
                            // value from the answer.
                            selectedUser.Remote = remoteFriendly.ToString();
                            selectedUser.RemoteBattery = remoteAnswer.RemoteBattery;
                        }
                        if (_objChildWindow != null)
                        {
                            // The enroll command runs on the UI thread: it is posted
                            // asynchronously through the child window's dispatcher, or run
                            // synchronously through the application dispatcher when there is no
                            // window.
                            _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (_objHideorShowCloseButton != null)
                                    _objHideorShowCloseButton.Show();

                                Console.WriteLine(DateTime.Now.TimeOfDay + enrollUserIfElseMsg);
                                _containerProvider.Resolve<IEnrollUserCommand>().Execute(selectedUser);
                                _quatetroSerial.CurrentRemote = string.Empty;
                            }));
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                Console.WriteLine(DateTime.Now.TimeOfDay + enrollUserIfElseMsg + " ELSE");
                                _containerProvider.Resolve<IEnrollUserCommand>().Execute(selectedUser);
                                _quatetroSerial.CurrentRemote = string.Empty;
                            }));
                        }
                        Console.WriteLine(DateTime.Now.TimeOfDay + "ViewUsercommand.EnrollUserRemote: _quatetroSerial.GetBufferQueue.Count:" + _quatetroSerial.GetBufferQueue.Count);
                        Console.WriteLine(DateTime.Now.TimeOfDay + "ViewUsercommand.EnrollUserRemote: _quatetroSerial.OtherRemotesQueue.Count:" + _quatetroSerial.OtherRemotesQueue.Count);
                        
                        // Other remotes are set off only when the queue is empty and the port is
                        // open.
                        if (_quatetroSerial.GetBufferQueue.Count <= 0 && _quatetroSerial.IsCOMPortOpen)
                        {
                            _quatetroSerial.SingleSetOffOtherRemotes();
                        }

                        Thread.Sleep(250);
                        // After a successful assignment this makes `EnrollTimer` close the timer
                        // instead of re-arming it.
                        _stopTimer = true;
                       
                    }
                }
                else
                {
                    // For an already-assigned remote only reading resumes; binding is not sent
                    // again and the timer keeps polling.
                    _quatetroSerial.Read_Port = true;
                }

                // Common cleanup for every path that reaches here without an exception: clear the
                // current remote, restore the cursor and show the cancel button.
                _quatetroSerial.CurrentRemote = String.Empty;
                CursorChanger.SetCursor(null);
                _viewModel.CancelButtonVisible = "Visible";
                Console.WriteLine(DateTime.Now.TimeOfDay + "ViewUsercommand.EnrollUserRemote: END");
            }
            catch (IOException ioe)
            {
                // `IOException`s are only logged and printed, and none of the UI or reading state
                // restored by the handler below is touched.
                _customLogger.LogExceptionMessage(ioe);
                Console.WriteLine("{0} IO Exception caught.", ioe);
            }
            catch (Exception ex)
            {
                // Restores the cursor, close button, cancel button and current remote. Binding and
                // reading restart only if the timer has not been told to stop.
                _customLogger.LogExceptionMessage(ex);
                CursorChanger.SetCursor(null);
                if (_objChildWindow != null) _objChildWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_objHideorShowCloseButton != null)
                        _objHideorShowCloseButton.Show();
                }));
                _viewModel.CancelButtonVisible = "Visible";
                _quatetroSerial.CurrentRemote = String.Empty;
                if (!_stopTimer)
                {
                    if (_quatetroSerial.IsCOMPortOpen) _quatetroSerial.RF_BaseStation_startBinding(_quatetroSerial.BS_MacID);
                    _quatetroSerial.Read_Port = true;
                }
            }
        }
        #endregion

        #region "Methods End Binding"
        /// <summary>
        /// Called when the child window closes. It stops binding and sets off remotes only while
        /// the port is open, and it always disposes the timer and turns reading off.
        /// </summary>
        private void StopEnrolling()
        {
            try
            {
                //Only "Stop" enrolling if we have a connection
                if (_quatetroSerial.IsCOMPortOpen)
                {
                    Console.WriteLine("StopEnrolling:_quatetroSerial.RF_BaseStation_stopBinding");
                    _quatetroSerial.RF_BaseStation_stopBinding(_quatetroSerial.BS_MacID);
                    _quatetroSerial.SingleSetOffOtherRemotes();
                }
                CloseEnrollTimer();
                _quatetroSerial.Read_Port = false;
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
        #endregion
    }
}
