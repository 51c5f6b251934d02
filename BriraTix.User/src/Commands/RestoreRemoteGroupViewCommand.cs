/*
 * Runs the dialog that re-binds clicker remotes for a restored group. Execute fills the shared
 * "RestoreRemoteGroupList", shows the restore view in a child window and, when the base station is
 * connected, starts binding and arms two one-shot thread-pool timers. The restore timer handles
 * one base-station answer per tick, enrolling the matching group user or unenrolling a stray
 * remote. The single-off timer unenrolls listed remotes that nobody holds. Both callbacks share
 * _serialLock, and closing the window stops binding and disposes both timers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    public class RestoreRemoteGroupViewCommand : IRestoreRemoteGroupViewCommand, ICommand
    {
        private readonly IConnectionModel _basestationConnected;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ISerialClass _quatetroSerial;
        private readonly IContainerProvider _containerProvider;
        private readonly IRestoreRemoteGroupViewModel _viewModel;
        private string _disconnectedBaseStationMessage;
        private Window _objChildWindow;
        private string _remoteNotSetupInformation;
        private Timer _restoreTimerObject;
        /// <summary>
        /// Size of RestoreRemoteGroupList at the previous single-off pass, or at start. A pass
        /// unenrolls only when the size is unchanged since then.
        /// </summary>
        private int _restoreUserCount;
        private Timer _singleOffTimerObject;
        private ObservableCollection<IDbUser> _usersToEnroll;
        /// <summary>
        /// Hides and reshows the child window's close button. It is created on the UI thread when
        /// an answer is processed.
        /// </summary>
        private CloseButtonHider objHideorShowCloseButton;
        /// <summary>
        /// Set by CloseRestoreTimer. Each timer callback checks it and closes instead of re-arming.
        /// </summary>
        private bool stopTimer;
        /// <summary>
        /// Both timer callbacks hold this lock, so answer processing and the single-off pass never
        /// run their serial work at the same time.
        /// </summary>
        private readonly object _serialLock = new object();

        public RestoreRemoteGroupViewCommand(IContainerProvider containerProvider, IRegionManager rm, IRestoreRemoteGroupViewModel vm)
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

        /// <summary>
        /// Both message properties look their text up once and cache it.
        /// </summary>
        private string DisconnectedBaseStationMessage => _disconnectedBaseStationMessage ?? (_disconnectedBaseStationMessage = _msgFile.getMessage("DisconnectedBaseStationMessage"));

        private string RemoteNotSetupInformation => _remoteNotSetupInformation ?? (_remoteNotSetupInformation = _msgFile.getMessage("RemoteNotSetupInformation"));

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object usertoenroll)
        {
            try
            {
                // The as cast turns any other parameter type into null, which EnrollingCode treats
                // as nothing to do.
                _usersToEnroll = usertoenroll as ObservableCollection<IDbUser>;

                EnrollingCode(_usersToEnroll);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        private void EnrollingCode(ObservableCollection<IDbUser> restoreRemoteGroupUsers)
        {
            if (restoreRemoteGroupUsers == null)
            {
                return;
            }


            ObservableCollection<IDbUser> restoreRemoteGroupList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList");

            // The named list comes from the container and is cleared first, so each run holds only
            // the users passed in.
            restoreRemoteGroupList.Clear();

            foreach (IDbUser restoreUser in restoreRemoteGroupUsers)
            {
                // Duplicates in the input and users already in UsersEnrolledList are skipped. For
                // example, input A, B, A with B already enrolled leaves just A.
                if (!restoreRemoteGroupList.Contains(restoreUser) && !_containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList").Contains(restoreUser))
                {
                    restoreRemoteGroupList.Add(restoreUser);
                }
            }


            var childWindow = _containerProvider.Resolve<IShowChildWindow>();
            childWindow.InitializeChildWindow(_containerProvider, 450, 500);


            IRegion editViewRegion = _regionManager.Regions["CPRegionName"];

            // A leftover view is removed so the region holds only the restore view.
            if (editViewRegion.Views.Any())
            {
                editViewRegion.Remove(editViewRegion.Views.First());
            }

            var remoteRestoreView = _containerProvider.Resolve<RestoreRemoteGroupView>();
            editViewRegion.Add(remoteRestoreView);
            childWindow.PopupChildWindow();

            // When disconnected, the dialog still opens but only shows the message, and no binding
            // or timers start.
            if (_basestationConnected.IsConnected)
            {
                _viewModel.Msgs = "";
                RestoreStartBinding();
            }
            else
            {
                _viewModel.Msgs = DisconnectedBaseStationMessage;
            }
        }

        private void RestoreStartBinding() // Sets off timer
        {
            try
            {
                // The child window comes from IMessages. If it isn't a Window, no Closed handler
                // is hooked and the UI work below either uses the application dispatcher or is
                // skipped.
                _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;

                if (_objChildWindow != null)
                {
                    _objChildWindow.Closed += objChildWindow_Closed;
                }

                // The count is recorded here so the first single-off pass can tell whether the
                // list has changed.
                _restoreUserCount = _containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList").Count;

                //clear the data buffer
                _quatetroSerial.Port_ClearBuffer();
                // Stale answers are dropped from both the port and the queue before binding
                // starts. Read_Port is switched on only after that, so only fresh answers get
                // processed.
                _quatetroSerial.GetBufferQueue.Clear();
                StartBinding();

                _quatetroSerial.Read_Port = true;

                SetRestoreTimerOn();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }

        /// <summary>
        /// Runs when the window closes. It stops reading, clears the progress and restore flags,
        /// and stops binding if the port is open. CloseRestoreTimer runs after the try, so the
        /// timers stop even if a serial call throws.
        /// </summary>
        private void objChildWindow_Closed(object sender, EventArgs e) // stops the timer
        {
            try
            {
                _quatetroSerial.Read_Port = false;
                _quatetroSerial.ProcessInProgress = false;
                _quatetroSerial.IsRestoreRemotes = false;
                if (_quatetroSerial.IsCOMPortOpen)
                {
                    Console.WriteLine("StopEnrolling:_quatetroSerial.RF_BaseStation_stopBinding");
                    _quatetroSerial.RF_BaseStation_stopBinding(_quatetroSerial.BS_MacID);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
                Console.WriteLine("{0} Exception caught.", ex);
            }

            CloseRestoreTimer();
        }

        private void SetRestoreTimerOn()
        {
            stopTimer = false;

            // The timer is due in 250 ms with no period and is re-armed only by its own callback,
            // so its ticks never overlap.
            _restoreTimerObject = new Timer(RestoreTimer, null,
                                                250,
                                                Timeout.Infinite);

            // GO33 remotes do not need to check for a dead remote by using a timeout because they send data back every 5 seconds all the time (even if not in use).
            if (_quatetroConfig.getConfigValue("//training_module//clicker_type") == "12")
            {
                //do nothing
            }
            else
            {
                // Config gives the timeout in seconds, so "30" becomes a 30000 ms due time. A
                // non-numeric value throws into RestoreStartBinding's catch after the restore
                // timer has already started.
                var clickerUnansweredTimeout = Convert.ToInt64(_quatetroConfig.getConfigValue("//settings//clicker_unanswered_timeout")) * 1000;

                _singleOffTimerObject = new Timer(SingleOffTimer, null,
                                                clickerUnansweredTimeout,
                                                Timeout.Infinite);
            }
        }

        /// <summary>
        /// stopTimer is set before disposing, so a callback already running closes instead of
        /// re-arming. The single-off timer is disposed here as well.
        /// </summary>
        private void CloseRestoreTimer()
        {
            try
            {
                if (_restoreTimerObject != null)
                {
                    stopTimer = true;
                    _quatetroSerial.IsRestoreRemotes = false;
                    _restoreTimerObject.Dispose();
                }

                CloseSingleOffTimer();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        private void RestoreTimer(object State)
        {
            try
            {
                lock (_serialLock) { RestoreUsersTimer(); }

                // Re-arming happens only after the pass ends, so a slow pass delays the next tick
                // rather than overlapping it.
                if (!stopTimer)
                {
                    _restoreTimerObject?.Change(250, Timeout.Infinite);
                }
                else
                {
                    // A stop requested while the pass was running takes effect here.
                    CloseRestoreTimer();
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Handles at most one queued answer per call. While busy it shows a wait cursor and hides
        /// Cancel and the close button. It maps the answer's remote ID to a remote number, then
        /// either enrolls the group user holding that number or unenrolls the remote and restarts
        /// binding.
        /// </summary>
        public void RestoreUsersTimer()
        {
            try
            {
                if (_quatetroSerial.GetBufferQueue.Count > 0)
                {
                    CursorChanger.SetCursor(System.Windows.Input.Cursors.Wait);

                    _viewModel.CancelButtonVisible = "Hidden";

                    if (_objChildWindow != null)
                    {
                        // Window calls go through the window's Dispatcher because this code runs
                        // on a timer thread.
                        _ = _objChildWindow.Dispatcher?.BeginInvoke(() =>
                        {
                            objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);

                            objHideorShowCloseButton.Hide();
                        });
                    }

                    IRemote_Answer remote = _quatetroSerial.iremoveItemFromQueue();

                    if (remote == null)
                    {
                        return;
                    }

                    _quatetroSerial.CurrentRemote = remote.RemoteID;

                    IRemotesModel remotesModel = _containerProvider.Resolve<IRemotesModel>();

                    // The remote ID is turned into the remote number as stored in users' Remote
                    // field, and enrolled users and group users are matched against that number.
                    var friendly = remotesModel.CodeFileObject.getFriendly(remotesModel.CodeFileObject.RL, remote.RemoteID);
                    Boolean ignoreUnenroll = false;

                    int remotesEnrolled = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList").Where(p => p.Remote == friendly.ToString()).Count();

                    // Only exactly one enrolled user with this number counts as already enrolled,
                    // and such a remote is never unenrolled below.
                    if (remotesEnrolled == 1) //already enrolled
                        ignoreUnenroll = true;

                    if (friendly == 0) //remote not setup
                    {
                        _viewModel.Msgs = RemoteNotSetupInformation;
                        // bs_bindingdelay_time is a millisecond pause for Thread.Sleep and must
                        // fit in a 16-bit integer.
                        Thread.Sleep(Convert.ToInt16(_quatetroConfig.getConfigValue("//settings//bs_bindingdelay_time")));
                        _quatetroSerial.CurrentRemote = remote.RemoteID;
                        _quatetroSerial.Unenroll(remote.RemoteID);
                        // Binding is restarted after the unenroll, the same call used at start.
                        StartBinding();

                        if (_objChildWindow != null)
                        {
                            _ = _objChildWindow.Dispatcher?.BeginInvoke(() =>
                            {
                                objHideorShowCloseButton?.Show();

                            });
                        }
                    }
                    else // remote was set up
                    {
                        // FirstOrDefault returns null for a remote that no one in the restore list
                        // holds, and that case goes to the unenroll branch.
                        IDbUser groupUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList").Where(p => p.Remote == friendly.ToString()).FirstOrDefault();

                        if (groupUser != null)
                        {
                            if (_objChildWindow != null)
                            {
                                // The battery update and enroll command run on the UI thread. With
                                // the window present they are queued asynchronously; otherwise
                                // Invoke waits on the application dispatcher.
                                _ = _objChildWindow.Dispatcher.BeginInvoke(() =>
                                {
                                    groupUser.RemoteBattery = remote.RemoteBattery;
                                    _containerProvider.Resolve<IEnrollRemoteGroupUserCommand>().Execute(groupUser); // add user to the valid remotes list
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                {
                                    groupUser.RemoteBattery = remote.RemoteBattery;
                                    _containerProvider.Resolve<IEnrollRemoteGroupUserCommand>().Execute(groupUser); // add user to the valid remotes list
                                }));
                            }
                        }
                        
                        else if (ignoreUnenroll == false && _quatetroConfig.getConfigValue("//training_module//clicker_type") != "12") // dropouts can cause false binds about GO33 issues with single replies
                        {
                            // A stray remote is unenrolled only when it isn't already enrolled and
                            // clicker_type isn't "12".
                            Thread.Sleep(Convert.ToInt16(_quatetroConfig.getConfigValue("//settings//bs_bindingdelay_time")));
                            _quatetroSerial.CurrentRemote = remote.RemoteID;
                            Console.WriteLine("Unenroll RemoteId {0}", remote.RemoteID);
                            _quatetroSerial.Unenroll(remote.RemoteID);
                            StartBinding();

                            // The close button comes back only when at most one more answer is
                            // waiting, so it stays hidden through a burst of answers.
                            if (_objChildWindow != null && _quatetroSerial.GetBufferQueue.Count < 2)
                            {
                                _ = _objChildWindow.Dispatcher?.BeginInvoke(() => objHideorShowCloseButton?.Show());

                            }
                        }
                    
                        // Every set-up remote gets a 250 ms pause before control returns to the
                        // timer.
                        Thread.Sleep(250);
                    }

                    // CurrentRemote is cleared once the answer is handled.
                    _quatetroSerial.CurrentRemote = string.Empty;

                    CursorChanger.SetCursor(null);

                    // For example, with 3 answers queued Cancel stays hidden; with 1 or 0 it is
                    // shown again.
                    if (_quatetroSerial.GetBufferQueue.Count < 2)
                    {
                        _viewModel.CancelButtonVisible = "Visible";
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                // Both handlers restore Cancel, the cursor and CurrentRemote so an error
                // mid-answer doesn't leave the dialog locked. The IO case is also written to the
                // console.
                _viewModel.CancelButtonVisible = "Visible";
                _quatetroSerial.CurrentRemote = string.Empty;
                CursorChanger.SetCursor(null);
                _customLogger.LogExceptionMessage(ex);
                Console.WriteLine("{0} IO Exception caught.", ex);
            }
            catch (Exception ex)
            {
                _viewModel.CancelButtonVisible = "Visible";
                _quatetroSerial.CurrentRemote = string.Empty;
                CursorChanger.SetCursor(null);
                _customLogger.LogExceptionMessage(ex);
            }
        }

        public void StartBinding()
        {
            // The restore flag is set even when the port is closed; only the base-station command
            // depends on IsCOMPortOpen.
            _quatetroSerial.IsRestoreRemotes = true;
            if (_quatetroSerial.IsCOMPortOpen)
            {
                _quatetroSerial.RF_BaseStation_startBinding(_quatetroSerial.BS_MacID);
            }
        }

        public void Binding_Off()
        {
            if (_quatetroSerial.IsCOMPortOpen)
            {
                _quatetroSerial.RF_BaseStation_stopBinding(_quatetroSerial.BS_MacID);
            }
        }

        private void SingleOffTimer(object State)
        {
            try

            {
                lock (_serialLock) { SingleOffUnusedRemotes(); }

                if (!stopTimer)
                {

                    // With no timer object there is nothing to re-arm.
                    if (_singleOffTimerObject == null)
                    {
                        return;
                    }

                    // The timeout is re-read on each pass, so a changed setting applies from the
                    // next interval.
                    var clickerUnansweredTimeout = Convert.ToInt64(_quatetroConfig.getConfigValue("//settings//clicker_unanswered_timeout")) * 1000;

                    _singleOffTimerObject.Change(clickerUnansweredTimeout, Timeout.Infinite);

                }
                else
                {
                    CloseSingleOffTimer();
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Unenrolls listed remotes that no enrolled user holds, but only when the restore list's
        /// size hasn't changed since the previous pass. Example: starting at 4, if the list becomes
        /// 3, the next pass just records 3. The pass after that, still at 3, turns binding off and
        /// unenrolls. Binding is restarted in finally only if the pass got through the loop.
        /// </summary>
        private void SingleOffUnusedRemotes()
        {
            Boolean startBinding = false;

            ObservableCollection<IDbUser> restoreRemoteGroupList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList");

            try
            {
                _customLogger.Log("SingleOffUnusedRemotes Time:" + DateTime.Now.ToString(), Category.Debug, Priority.Low);
                if (_restoreUserCount != restoreRemoteGroupList.Count)
                {
                    return;
                }
                Binding_Off();

                // Only the first five list entries are checked on each pass.
                for (var i = 0; i < 5; i++)
                {
                    if (restoreRemoteGroupList.Count <= i)
                    {
                        break;
                    }
                    IRemotesModel remotesModel = _containerProvider.Resolve<IRemotesModel>();

                    // Convert.ToInt32 throws on a non-numeric Remote. The catch then leaves
                    // startBinding false, so binding stays off after this pass.
                    var remoteNo = Convert.ToInt32(restoreRemoteGroupList[i].Remote);
                    var remoteId = remotesModel.CodeFileObject.getMacID(remotesModel.CodeFileObject.RL, remoteNo);
                    if (!_containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList").Where(p => p.Remote == remoteNo.ToString()).Any())
                    {
                        _quatetroSerial.CurrentRemote = remoteId;
                        _quatetroSerial.Unenroll(remoteId);
                        _quatetroSerial.Port_ClearBuffer();
                    }
                }

                _quatetroSerial.Port_ClearBuffer();
                startBinding = true;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            finally
            {
                // finally also runs on the early return, so every pass sleeps 1 s while holding
                // the lock, clears CurrentRemote and records the current count.
                Thread.Sleep(1000);
                _quatetroSerial.CurrentRemote = string.Empty;
                if (startBinding)
                {
                    StartBinding();
                }

                _restoreUserCount = restoreRemoteGroupList.Count;
            }
        }

        private void CloseSingleOffTimer()
        {
            try
            {
                _singleOffTimerObject?.Dispose();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
