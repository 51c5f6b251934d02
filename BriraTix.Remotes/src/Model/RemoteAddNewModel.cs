/*
 * Drives the add-remote screen. AddStartBinding puts the base station into binding mode and starts
 * a 250 ms one-shot timer. The timer's callback polls the serial receive queue through AddRemote
 * and then re-arms itself. When a remote's message arrives, AddRemote pauses port reading and
 * checks the remote ID against the codes list. It then either records the ID under the number
 * chosen on screen or reports that it is already in use, and afterwards turns binding off, signals
 * the remote, and restores reading and binding. Screen state lives in the shared DisplayData named
 * "DisplayData", and the codes file is written only when addClose_Click runs, for example on
 * window close.
 */
using System;
using System.IO;
using System.Threading;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Remotes.Model
{
    public class RemoteAddNewModel : IRemoteAddNewModel
    {
        /// <summary>
        /// Lazily filled caches for the message-text properties below; each stays null until its
        /// property is first read.
        /// </summary>
        private string _addRemoteText;
        private string _remoteAddReadPortText;
        private string _remoteIdentifyExceptionCaught;
        private string _remoteIdentifyInvalidOperationText;
        private string _remoteIdentifyIoExceptionCaughtText;
        private readonly IContainerProvider _containerProvider;
        private readonly IConnectionModel _connectionobj;
        private readonly IRemotesModel _remoteobj;
        private readonly DisplayData _displayData;
        private readonly IMessages _message;
        /// <summary>
        /// Not set by the constructor; AddStartBinding, AddRemote and addClose_Click each resolve
        /// it from the container on entry.
        /// </summary>
        private ICustomLogger _customLogger;
        /// <summary>
        /// Progress marker that this class sets to "Start", "Waiting", "Timer", "Close" or an empty
        /// string.
        /// </summary>
        public string Stage;
        public string BsLastCommand;
        /// <summary>
        /// Set to "Single_SetOff" while a remote is handled, to "Start_Binding" after the remote is
        /// signalled, and to an empty string once handling ends.
        /// </summary>
        public string BsNextCommand;
        public string BsMacId;
        public string RemoteId;
        private Window _objChildWindow;
        private CloseButtonHider _objHideorShowCloseButton;
        private Timer _updateTimer;
        /// <summary>
        /// Cleared by addClose_Click so that UpdateCallback stops re-arming the timer and disposes
        /// it instead.
        /// </summary>
        public bool TimerOn = true;
        /// <summary>
        /// Source for the lazily loaded texts below; assigned last in the constructor.
        /// </summary>
        readonly IMessages _msgFile;

        /// <summary>
        /// Each text property looks up its message by key on first read and caches it; the ??
        /// assignment turns later reads into a single field access.
        /// </summary>
        public string RemoteIdentifyExceptionCaught
        {
            get
            {
                return _remoteIdentifyExceptionCaught ??
                       (_remoteIdentifyExceptionCaught = _msgFile.getMessage("ConnectionException"));
            }
        }

        public string RemoteIdentifyIoExceptionCaughtText
        {
            get
            {
                return _remoteIdentifyIoExceptionCaughtText ??
                       (_remoteIdentifyIoExceptionCaughtText = _msgFile.getMessage("ConnectionIOException"));
            }
        }

        public string RemoteIdentifyInvalidOperationText
        {
            get
            {
                return _remoteIdentifyInvalidOperationText ?? (_remoteIdentifyInvalidOperationText =
                                                                  _msgFile.getMessage(
                                                                      "ConnectionInvalidOperationException"));
            }
        }

        public string AddRemoteText
        {
            get { return _addRemoteText ?? (_addRemoteText = _msgFile.getMessage("AddRemoteText")); }
        }

        public string RemoteAddReadPortText
        {
            get
            {
                return _remoteAddReadPortText ??
                       (_remoteAddReadPortText = _msgFile.getMessage("RemoteIdentifyReadPortText"));
            }
        }



        /// <summary>
        /// Resolves its services and primes the shared DisplayData with the add screen's headline,
        /// default prompt, image, gray background and enabled button. Because DisplayData is a
        /// registered instance, these values are seen by every other resolver of "DisplayData".
        /// </summary>
        public RemoteAddNewModel(IContainerProvider containerProvider)
        {
            try
            {
                _containerProvider = containerProvider;
                var remoteAddMessages = new RemoteAddMessages(_containerProvider);
                _connectionobj = containerProvider.Resolve<IConnectionModel>();
                _remoteobj = containerProvider.Resolve<IRemotesModel>();

                _message = containerProvider.Resolve<IMessages>();
                _message.DisposeModelName = nameof(RemoteAddNewModel);
                _displayData = containerProvider.Resolve<DisplayData>("DisplayData");
                _displayData.Headline = "ADD REMOTE";
                _displayData.Message = remoteAddMessages.Default;
                _displayData.Image = "..\\regButton.JPG";
                _displayData.BackgroundColor = "Gray";
                _displayData.ButtonEnable = true;
                _msgFile = containerProvider.Resolve<IMessages>();
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Prepares a binding session. The steps run in order so that stale serial data is
        /// discarded before binding starts, and port reading resumes only once the base station has
        /// been told to bind.
        /// </summary>
        public void AddStartBinding()

        {
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            try
            {
                // Selects the first entry of the codes list as the current remote, or null when
                // the list is empty.
                _remoteobj.CurrentRemote = _remoteobj.CodeFileObject.RL.Count > 0
                    ? _remoteobj.CodeFileObject.RL[0]
                    : null;
                var commonMessages = _containerProvider.Resolve<IMessages>();
                _objChildWindow = commonMessages.ChildWindow as Window;
                if (_objChildWindow != null)
                {
                    // Closing the child window runs addClose_Click, which saves the codes file and
                    // stops the timer. Each call adds another handler, so calling this twice for
                    // the same window runs addClose_Click twice on close.
                    _objChildWindow.Closed += objChildWindow_Closed;
                }
                Stage = "Start";
                _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
                if (_displayData.RemoteList.Count > 0)
                {
                    _displayData.RemoteID = _displayData.RemoteList[0];
                }
                // Both the port buffer and the already parsed queue are emptied, so AddRemote does
                // not act on data received before this point.
                _connectionobj.SerialObject.Port_ClearBuffer();
                _connectionobj.SerialObject.GetBufferQueue.Clear();
                StartBinding();
                _connectionobj.SerialObject.Read_Port = true;
                SetTimerOn();
                Stage = "Waiting";
            }
            catch (Exception ex)
            {
                // The message text is passed as a composite format string, with the exception as
                // its argument.
                Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
                _customLogger.LogException(ex);
            }
        }

        private void objChildWindow_Closed(object sender, EventArgs e)
        {
            addClose_Click();
        }

        public void SetTimerOn()
        {
            TimerOn = true;
            // A period of Timeout.Infinite makes the timer fire once after 250 ms; it repeats only
            // because UpdateCallback re-arms it.
            _updateTimer = new Timer(UpdateCallback, null, 250, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread. The timer is re-armed only after AddRemote returns, so
        /// ticks never overlap. The gap between polls is 250 ms plus AddRemote's run time, which
        /// includes its 3.75 s of sleeps when a remote was handled.
        /// </summary>
        private void UpdateCallback(object state)
        {
            AddRemote();
            if (_updateTimer != null && TimerOn)
            {
                _updateTimer.Change(250, Timeout.Infinite);
            }
            else
            {
                _updateTimer?.Dispose();
            }
        }

        /// <summary>
        /// This method will load add a remote function and will let you be able to assign a remote number to a remote
        /// by pressing any sony BMB-23 remote button.  Also, it will give you feedback if the remote is already been set
        /// in the remote database.
        /// </summary>
        private void AddRemote()
        {
            // Resolved on every tick before the try, so the catch blocks below can log.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            try
            {
                // An empty queue makes the tick a no-op; otherwise one queued message is handled
                // per tick.
                if (_connectionobj.SerialObject.GetBufferQueue.Count > 0)
                {
                    // Stop other applications, like LCD panel from interrupting the add Remotes process
                    _connectionobj.SerialObject.Read_Port = false;
                    // Stays true until the end of the success path; the catch blocks restore the
                    // close button and the cursor, and the general catch also clears this flag, sets
                    // Read_Port again and restarts binding.
                    _connectionobj.SerialObject.ProcessInProgress = true;
                    CursorChanger.SetCursor(Cursors.Wait);
                    // The close button is hidden through the window's Dispatcher because this
                    // method runs on a timer thread rather than the UI thread.
                    _objChildWindow?.Dispatcher.BeginInvoke(new Action(() => {
                        _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                        _objHideorShowCloseButton.Hide();
                    }));
                    Stage = "Timer";
                    BsNextCommand = "Single_SetOff";
                    var remoteAddMessages = new RemoteAddMessages(_containerProvider);
                    // Takes one parsed message from the queue; its RemoteID and RemoteBattery feed
                    // the checks below.
                    var information = _connectionobj.SerialObject.iremoveItemFromQueue();
                    if (information == null) { return; }
    
                    //Check if the remoteID already exists in the CODES.txt file.  If it does exists then the remoteID value
                    //is associated with a friendly name already.
                    var checkremote =  _remoteobj.CodeFileObject.checkIfRemoteIdInFile(_remoteobj.CodeFileObject.RL, information.RemoteID);
                    // The ID is also put on the serial object, where it stays until the end of the
                    // success path resets it to an empty string.
                    RemoteId = information.RemoteID;
                    _connectionobj.SerialObject.CurrentRemote = RemoteId;
                    // An ID that is already listed is only reported: the display shows its stored
                    // friendly name on crimson, and no list is changed.
                    if (checkremote)
                    {
                        var name = _remoteobj.CodeFileObject.getFriendly(_remoteobj.CodeFileObject.RL, information.RemoteID);
                        _displayData.RemoteID = name.ToString();
                        _displayData.Message = remoteAddMessages.RemoteAlreadyExists;
                        _displayData.BackgroundColor = "Crimson";
                        _displayData.ButtonEnable = false;
                    }
                    else
                    {
                        // Add the remote number selected and the remoteId of the remote to the CODES.txt file as well
                        // as deleting the remote number from the AVAILABLE.txt file.
                        var remoteId = _displayData.RemoteID;
                        // The number picked on screen is parsed here. For example, "7" records the
                        // remote ID as remote 7 and then removes 7 from the available list. An
                        // empty or non-numeric selection makes Convert.ToInt32 throw
                        // FormatException, which the general catch below handles.
                        _remoteobj.CodeFileObject.addItemToRemoteList(information.RemoteID, Convert.ToInt32(remoteId), information.RemoteBattery);
                        _remoteobj.CodeFileObject.deleteItemFromAvailableList(_remoteobj.CodeFileObject.availableArray, Convert.ToInt32(remoteId));
                        _displayData.Message = remoteAddMessages.RemoteAdded;
                        _displayData.BackgroundColor = "Green";
                        _displayData.ButtonEnable = false;
                        // Refreshing RemoteList from availableArray shows the list without the
                        // number just used.
                        _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
                    }

                    // Binding is switched off before the remote is signalled. The 3.5 s sleep
                    // keeps the crimson or green result on screen before the display is reset
                    // below.
                    Binding_Off();
                    Console.WriteLine(AddRemoteText);
                    Thread.Sleep(3500);
                    Remote_SingleSetOff_1Sec(information.RemoteID);
                    BsNextCommand = "Start_Binding";
                    if (_connectionobj.SerialObject.IsCOMPortOpen)
                    {
                        _connectionobj.SerialObject.Port_ClearBuffer();
                    }
                    // Other remotes get a single set-off only when the port is open and no new
                    // message has been queued since the buffer was cleared.
                    if (_connectionobj.SerialObject.GetBufferQueue.Count <= 0 && _connectionobj.SerialObject.IsCOMPortOpen)
                    {
                        _connectionobj.SerialObject.SingleSetOffOtherRemotes();
                    }

                    Thread.Sleep(250);
                    _connectionobj.SerialObject.Read_Port = true;
                    Console.WriteLine(RemoteAddReadPortText, _connectionobj.SerialObject.Read_Port);
                    // Allow other applications, like LCD panel, to retrieve control of Remote receiver
                    _connectionobj.SerialObject.ProcessInProgress = false;
                    _connectionobj.SerialObject.CurrentRemote = string.Empty;
                    // StartBinding sets RemoteID to the first available number, SetDisplayNormal
                    // then blanks it, and the check below restores it. With an empty list,
                    // RemoteID stays an empty string.
                    StartBinding();
                    SetDisplayNormal(remoteAddMessages.Default);
                    Stage = "Waiting";
                    BsNextCommand = "";
                    if (_displayData.RemoteList.Count > 0)
                    {
                        _displayData.RemoteID = _displayData.RemoteList[0];
                    }
                    // Shows the close button again on the UI thread; the ?. skips the call if no
                    // hider was created.
                    _objChildWindow?.Dispatcher.BeginInvoke(new Action(() => { _objHideorShowCloseButton?.Show(); }));
                    CursorChanger.SetCursor(null);
                }
            }
            catch (IOException ex)

            {
                Console.WriteLine(RemoteIdentifyIoExceptionCaughtText, ex);
                _customLogger.LogException(ex);
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(() => { _objHideorShowCloseButton?.Show(); }));
                CursorChanger.SetCursor(null);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine(RemoteIdentifyInvalidOperationText, ex);
                _customLogger.LogException(ex);
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(() => { _objHideorShowCloseButton?.Show(); }));
                CursorChanger.SetCursor(null);
            }
            catch (Exception ex)

            {
                // Also handles the FormatException from an unusable number selection, leaving the
                // session ready for the next message.
                _customLogger.LogException(ex);
                _connectionobj.SerialObject.Read_Port = true;
                _connectionobj.SerialObject.ProcessInProgress = false;
                _connectionobj.SerialObject.CurrentRemote = string.Empty;
                StartBinding();
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(() => { _objHideorShowCloseButton?.Show(); }));
                CursorChanger.SetCursor(null);
            }
        }
        /// <summary>
        /// Add Close Button Event Handler
        /// </summary>
        public void addClose_Click()
        {
            // The codes list is written out before port reading and the timer are stopped. This
            // call sits outside the try, so a failure here reaches the caller.
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            Stage = "Close";
            _remoteobj.CodeFileObject.WriteCodesFile(_remoteobj.CodeFileObject.RL);
            _connectionobj.SerialObject.Read_Port = false;
            if (_updateTimer != null)
            {
                // Clearing TimerOn first means that a callback already running disposes the timer,
                // rather than re-arming it, once its AddRemote returns.
                TimerOn = false;
                _updateTimer.Dispose();
            }
            try
            {
                Binding_Off();
                Stage = "";

            }
            catch (Exception ex)
            {
                Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
                _customLogger.LogException(ex);

            }
        }

        /// <summary>
        /// This method will reset display back to the original setting.
        /// </summary>
        public void SetDisplayNormal(string message)
        {
            // Clears the selected number and uses an AntiqueWhite background, not the gray that
            // the constructor sets.
            _displayData.RemoteID = "";
            _displayData.Message = message;
            _displayData.BackgroundColor = "AntiqueWhite";
            _displayData.ButtonEnable = true;
        }

        /// <summary>
        /// This method will start binding a remote.
        /// </summary>
        public void StartBinding()
        {
            // The binding command is sent only when the port is open, but the available-number
            // list is refreshed either way.
            if (_connectionobj.SerialObject.IsCOMPortOpen)
            {
                _connectionobj.SerialObject.RF_BaseStation_startBinding(_connectionobj.SerialObject.BS_MacID);
            }
            _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
            if (_displayData.RemoteList.Count > 0)
            {
                _displayData.RemoteID = _displayData.RemoteList[0];
            }
        }

        /// <summary>
        /// This method issue a singleSetOff command to the RF Remote with the specified remote Id
        /// </summary>
        public void Remote_SingleSetOff(string remoteId)
        {
            if (_connectionobj.SerialObject.IsCOMPortOpen)
            {
                _connectionobj.SerialObject.RF_Remote_singleSetOff(_connectionobj.SerialObject.BS_MacID, remoteId);
            }
            else
            {
                // With the port closed, the ID is left on the shared IMessages instead of being
                // sent.
                _message.singleSetOffRemoteId = remoteId;
            }
        }

        /// <summary>
        /// This method issue a singleSetOff_1Sec command to the RF Remote with the specified remote Id
        /// </summary>
        public void Remote_SingleSetOff_1Sec(string remoteId)
        {
            if (_connectionobj.SerialObject.IsCOMPortOpen)
            {
                _connectionobj.SerialObject.RF_Remote_singleSetOff_1Sec(_connectionobj.SerialObject.BS_MacID, remoteId);
            }
            else
            {
                // Same closed-port fallback as Remote_SingleSetOff.
                _message.singleSetOffRemoteId = remoteId;
            }
        }
        /// <summary>
        /// This method issues a stop binding command to the RF Remote
        /// </summary>
        public void Binding_Off()
        {
            // Does nothing when the port is closed.
            if (_connectionobj.SerialObject.IsCOMPortOpen)
            {
                _connectionobj.SerialObject.RF_BaseStation_stopBinding(_connectionobj.SerialObject.BS_MacID);
            }
        }

        public delegate void BindingTimerDelegate(object source, System.Timers.ElapsedEventArgs e);
    }
}
