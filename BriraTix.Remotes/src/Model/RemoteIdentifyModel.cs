/*
 * Runs the identify-remote dialog. It puts the base station into binding mode, then polls the
 * serial receive queue from a one-shot timer. When a remote reports in, the dialog shows whether
 * that ID is in the remote list, powers the remote off and restarts binding. IdentifyStartBinding
 * must be called first, because it hooks the dialog's Closed event, clears the buffers and starts
 * binding, port reading and the timer. idClose_Click, which also runs when that window closes,
 * stops the polling and binding. Results go into the DisplayData instance registered as
 * "DisplayDataIdentify".
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Timer = System.Threading.Timer;

namespace BriraTix.Remotes.Model;

public class RemoteIdentifyModel : IRemoteIdentifyModel
{
    public delegate void BindingTimerDelegate(object source, ElapsedEventArgs e);

    public string BsLastCommand;
    public string BsMacId;
    public string BsNextCommand;
    public string RemoteId;
    /// <summary>
    /// Moves through "Start", "Waiting", "Timer" and "Close", and is set to "" once closing has
    /// stopped binding.
    /// </summary>
    public string Stage;
    /// <summary>
    /// UpdateCallback reads this to choose between re-arming and disposing the timer; idClose_Click
    /// clears it.
    /// </summary>
    public bool TimerOn;
    private readonly IConnectionModel _connectionobj;

    private readonly IContainerProvider _containerProvider;
    private readonly DisplayData _displayData;
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _msgFile;
    private readonly IRemotesModel _remoteobj;
    /// <summary>
    /// The backing fields for the message properties below stay null until first read.
    /// </summary>
    private string _remoteIdentifyExceptionCaught;
    private string _remoteIdentifyGetBufferQueueCountText;
    private string _remoteIdentifyIdTimerEvent;
    private string _remoteIdentifyInvalidOperationText;
    private string _remoteIdentifyIoExceptionCaughtText;
    private string _remoteIdentifyPowerOffRemoteId;
    private string _remoteIdentifyProcessInProgressText;
    private string _remoteIdentifyReadPortText;
    private string _remoteIdentifyRemoteIdText;

    private string _remoteIdentifyRemoteMacId;
    private string _remoteIdentyText;
    private Window _objChildWindow;
    private WindowDisableCloseButton _objDisableClosing;
    private CloseButtonHider _objHideorShowCloseButton;

    /// <summary>
    /// The threading timer from the alias above, always created with period -1 so that each tick
    /// fires once and is re-armed by hand.
    /// </summary>
    private Timer _updateTimer;


    public RemoteIdentifyModel(IContainerProvider containerProvider)
    {
        try
        {
            _containerProvider = containerProvider;
            _displayData = _containerProvider.Resolve<DisplayData>("DisplayDataIdentify");
            _remoteobj = _containerProvider.Resolve<IRemotesModel>();
            _connectionobj = _containerProvider.Resolve<IConnectionModel>();
            var remoteIdentifyMessages = _containerProvider.Resolve<RemoteIdentifyMessages>();
            // Sets the same waiting look that SetDisplayNormal restores later: no remote ID, the
            // prompt text, the hidden result area and the button enabled.
            _displayData.Headline = "IDENTIFY REMOTE";
            _displayData.RemoteID = "";
            _displayData.Message = remoteIdentifyMessages.Default;
            _displayData.Image = "..\\regButton.JPG";
            _displayData.BackgroundColor = "Hidden";
            _displayData.ButtonEnable = true;
            _msgFile = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        catch (Exception exception)
        {
            _customLogger.LogExceptionMessage(exception);
        }
    }

    public int ProcessingState { get; set; }

    public int TimerState { get; set; }

    public int ViewDisplay { get; set; }

    public string RemoteIdentifyExceptionCaught
    {
        // Fetched on first read and then cached through the ?? assignment; a null from getMessage
        // is fetched again on the next read. The other text properties follow the same pattern.
        get { return _remoteIdentifyExceptionCaught ?? (_remoteIdentifyExceptionCaught = _msgFile.getMessage("ConnectionException")); }
    }

    public string RemoteIdentifyGetBufferQueueCountText
    {
        get { return _remoteIdentifyGetBufferQueueCountText ?? (_remoteIdentifyGetBufferQueueCountText = _msgFile.getMessage("RemoteIdentifyGetBufferQueueCountText")); }
    }

    public string RemoteIdentifyProcessInProgressText
    {
        get { return _remoteIdentifyProcessInProgressText ?? (_remoteIdentifyProcessInProgressText = _msgFile.getMessage("RemoteIdentifyProcessInProgressText")); }
    }

    public string RemoteIdentifyRemoteIdText
    {
        get { return _remoteIdentifyRemoteIdText ?? (_remoteIdentifyRemoteIdText = _msgFile.getMessage("RemoteIdentifyRemoteIDText")); }
    }

    public string RemoteIdentyText => _remoteIdentyText ?? (_remoteIdentyText = _msgFile.getMessage("RemoteIdentyText"));

    public string RemoteIdentifyPowerOffRemoteId
    {
        get { return _remoteIdentifyPowerOffRemoteId ?? (_remoteIdentifyPowerOffRemoteId = _msgFile.getMessage("RemoteIdentifyPowerOffRemoteID")); }
    }

    public string RemoteIdentifyReadPortText
    {
        get { return _remoteIdentifyReadPortText ?? (_remoteIdentifyReadPortText = _msgFile.getMessage("RemoteIdentifyReadPortText")); }
    }

    public string RemoteIdentifyRemoteMacId
    {
        get { return _remoteIdentifyRemoteMacId ?? (_remoteIdentifyRemoteMacId = _msgFile.getMessage("RemoteIdentifyRemoteMacID")); }
    }

    public string RemoteIdentifyIdTimerEvent
    {
        get { return _remoteIdentifyIdTimerEvent ?? (_remoteIdentifyIdTimerEvent = _msgFile.getMessage("RemoteIdentifyIdTimerEvent")); }
    }

    public string RemoteIdentifyIoExceptionCaughtText
    {
        get { return _remoteIdentifyIoExceptionCaughtText ?? (_remoteIdentifyIoExceptionCaughtText = _msgFile.getMessage("ConnectionIOException")); }
    }

    public string RemoteIdentifyInvalidOperationText
    {
        get { return _remoteIdentifyInvalidOperationText ?? (_remoteIdentifyInvalidOperationText = _msgFile.getMessage("ConnectionInvalidOperationException")); }
    }

    public void IdentifyStartBinding()
    {
        try
        {
            // If ChildWindow is not a Window, no close hook is attached, and the close-button
            // hiding and showing later are skipped through the null-conditional calls.
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;
            if (_objChildWindow != null)
            {
                _objChildWindow.Closed += objChildWindow_Closed;
            }

            Stage = "Start";
            // The port buffer and the queue are cleared before binding starts, so only reports
            // that arrive after this point are taken as the remote to identify.
            _connectionobj.SerialObject.Port_ClearBuffer();
            _connectionobj.SerialObject.GetBufferQueue.Clear();

            StartBinding();
            // Reading is turned on after binding starts and before the first timer tick.
            _connectionobj.SerialObject.Read_Port = true;
            SetTimerOn();
            Stage = "Waiting";
        }
        catch (Exception ex)
        {
            // The message text is used as the format string, and the exception is its argument.
            Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// Runs on a thread-pool thread. It re-arms the timer only after IdentifyRemote returns, so
    /// ticks never overlap even though one identification sleeps for about 3.75 seconds.
    /// </summary>
    private void UpdateCallback(object state)
    {
        IdentifyRemote();
        if (_updateTimer != null && TimerOn)
        {
            // Schedules the next single tick 250 ms later; the -1 period keeps the timer from
            // repeating.
            _updateTimer.Change(250, -1);
        }
        else
        {
            // Reached after idClose_Click has cleared TimerOn, so any tick still running disposes
            // the timer instead of re-arming it.
            _updateTimer?.Dispose();
        }
    }

    private void objChildWindow_Closed(object sender, EventArgs e)
    {
        idClose_Click();
    }

    public void SetTimerOn()
    {
        TimerOn = true;
        // The first tick comes 500 ms after the start.
        _updateTimer = new Timer(UpdateCallback, null, 500, -1);
    }

    /// <summary>
    /// Handles at most one queued report per tick. With an empty queue it only logs the count;
    /// otherwise it reads the report, updates the display, powers the remote off and returns to
    /// waiting.
    /// </summary>
    private void IdentifyRemote()
    {
        try
        {
            Console.WriteLine(RemoteIdentifyGetBufferQueueCountText, _connectionobj.SerialObject.GetBufferQueue.Count);
            if (_connectionobj.SerialObject.GetBufferQueue.Count > 0)
            {
                CursorChanger.SetCursor(Cursors.Wait);
                _connectionobj.SerialObject.Read_Port = false;
                _connectionobj.SerialObject.ProcessInProgress = true;
                Console.WriteLine(RemoteIdentifyProcessInProgressText, _connectionobj.SerialObject.ProcessInProgress);

                // UI objects are touched through the window's dispatcher because this code runs on
                // the timer thread.
                _objChildWindow?.Dispatcher.BeginInvoke((Action) (() =>
                {
                    _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
                    _objHideorShowCloseButton.Hide();
                }));

                Stage = "Timer";
                BsNextCommand = "Single_SetOff";
                var remoteIdentifyMessages = new RemoteIdentifyMessages(_containerProvider);
                // Takes one item from the queue; a null result logs and ends this tick early.
                var remoteIdentReceived = _connectionobj.SerialObject.iremoveItemFromQueue();
                if (remoteIdentReceived != null)
                {
                    Console.WriteLine(RemoteIdentifyRemoteIdText, remoteIdentReceived.RemoteID);
                    // A match in RL decides which result is shown: the friendly name with the
                    // assigned text, or the raw ID with the not-assigned text.
                    var found = _remoteobj.CodeFileObject.checkIfRemoteIdInFile(_remoteobj.CodeFileObject.RL,
                        remoteIdentReceived.RemoteID);
                    RemoteId = remoteIdentReceived.RemoteID;
                    _connectionobj.SerialObject.CurrentRemote = RemoteId;
                    if (found)
                    {
                        var friendly =
                            _remoteobj.CodeFileObject.getFriendly(_remoteobj.CodeFileObject.RL,
                                remoteIdentReceived.RemoteID);

                        _displayData.RemoteID = $"Remote  {friendly}";
                        _displayData.Message = remoteIdentifyMessages.RemoteIdentified;
                        _displayData.BackgroundColor = "Visible";
                        _displayData.ButtonEnable = false;

                        // Only a remote found in the list becomes IRemotesModel.CurrentRemote, the
                        // property that RemoteRemoveModel.RemoveRemote acts on.
                        _remoteobj.CurrentRemote = _remoteobj.CodeFileObject.getRemote(_remoteobj.CodeFileObject.RL,
                            remoteIdentReceived.RemoteID);
                    }
                    else
                    {
                        _displayData.RemoteID = $"Remote {RemoteId}";
                        _displayData.Message = remoteIdentifyMessages.RemoteNotFound;
                        _displayData.BackgroundColor = "Visible";
                        _displayData.ButtonEnable = false;
                    }

                    // Binding is stopped before the result pause and before the remote is powered
                    // off.
                    Binding_Off();
                    Console.WriteLine(RemoteIdentyText);
                    Thread.Sleep(3500);
                    Console.WriteLine(RemoteIdentifyPowerOffRemoteId, remoteIdentReceived.RemoteID);
                    RF_Remote_singleSetOff_1Sec(remoteIdentReceived.RemoteID);
                    BsNextCommand = "Start_Binding";
                    _connectionobj.SerialObject.Port_ClearBuffer();
                    // Other remotes are only told to power off when the buffer is still empty
                    // after clearing and the COM port is open.
                    if (_connectionobj.SerialObject.GetBufferQueue.Count <= 0 &&
                        _connectionobj.SerialObject.IsCOMPortOpen)
                    {
                        _connectionobj.SerialObject.SingleSetOffOtherRemotes();
                    }

                    // After a 250 ms pause the model returns to waiting. It turns reading back on,
                    // clears ProcessInProgress and the serial object's CurrentRemote, and restarts
                    // binding.
                    Thread.Sleep(250);
                    _connectionobj.SerialObject.Read_Port = true;
                    Console.WriteLine(RemoteIdentifyReadPortText, _connectionobj.SerialObject.Read_Port);
                    _connectionobj.SerialObject.ProcessInProgress = false;
                    _connectionobj.SerialObject.CurrentRemote = string.Empty;
                    StartBinding();

                    SetDisplayNormal(remoteIdentifyMessages.Default);
                    Stage = "Waiting";
                    BsNextCommand = "";
                }
                else
                {
                    Console.WriteLine(RemoteIdentifyRemoteMacId);
                    return;
                }

                // The close button is shown again only after a report has been fully handled.
                _objChildWindow?.Dispatcher.BeginInvoke((Action) (() => { _objHideorShowCloseButton?.Show(); }));
                CursorChanger.SetCursor(null);
            }
            else
            {
                Console.WriteLine(RemoteIdentifyIdTimerEvent + " <= 0)", _connectionobj.SerialObject.GetBufferQueue.Count);
            }
        }
        catch (IOException exception)
        {
            Console.WriteLine(RemoteIdentifyIoExceptionCaughtText, exception);
            _customLogger.LogException(exception);
            _objChildWindow?.Dispatcher.BeginInvoke((Action) (() =>
            {
                _objHideorShowCloseButton?.Show();
                if (_objDisableClosing != null)
                {
                    _objDisableClosing.allowClosing = true;
                }
            }));
            CursorChanger.SetCursor(null);
        }
        catch (InvalidOperationException exception)
        {
            Console.WriteLine(RemoteIdentifyInvalidOperationText, exception);
            _customLogger.LogException(exception);
            _objChildWindow?.Dispatcher.BeginInvoke((Action) (() =>
            {
                _objHideorShowCloseButton?.Show();
                if (_objDisableClosing != null)
                {
                    _objDisableClosing.allowClosing = true;
                }
            }));
            CursorChanger.SetCursor(null);
        }
        catch (Exception exception)
        {
            Console.WriteLine(RemoteIdentifyExceptionCaught, exception);
            _customLogger.LogException(exception);
            _objChildWindow?.Dispatcher.BeginInvoke((Action) (() =>
            {
                _objHideorShowCloseButton?.Show();
                if (_objDisableClosing != null)
                {
                    _objDisableClosing.allowClosing = true;
                }
            }));
            CursorChanger.SetCursor(null);
        }
    }

    /// <summary>
    /// Stops the timer before stopping binding. Clearing TimerOn makes any tick still in progress
    /// dispose the timer rather than re-arm it, and the window references are dropped so that later
    /// dispatcher calls are skipped.
    /// </summary>
    public void idClose_Click()
    {
        Stage = "Close";
        _connectionobj.SerialObject.Read_Port = false;
        if (_updateTimer != null)
        {
            TimerOn = false;
            _updateTimer.Dispose();
        }

        _objChildWindow = null;
        _objDisableClosing = null;
        _objHideorShowCloseButton = null;

        try
        {
            // Only stopping binding is inside the try block; a failure there is logged and leaves
            // Stage as "Close".
            Binding_Off();
            Stage = "";
        }
        catch (Exception ex)
        {
            Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
            _customLogger.LogException(ex);
        }
    }

    public void SetDisplayNormal(string message)
    {
        _displayData.RemoteID = "";
        _displayData.Message = message;
        _displayData.BackgroundColor = "Hidden";
        _displayData.ButtonEnable = true;
    }

    /// <summary>
    /// Does nothing when the COM port is closed.
    /// </summary>
    public void StartBinding()
    {
        if (_connectionobj.SerialObject.IsCOMPortOpen)
        {
            _connectionobj.SerialObject.RF_BaseStation_startBinding(_connectionobj.SerialObject.BS_MacID);
        }
    }

    /// <summary>
    /// When the port is closed, the command is not sent; the remote ID is stored in the messages
    /// object's singleSetOffRemoteId instead.
    /// </summary>
    public void Remote_SingleSetOff(string remoteId)
    {
        if (_connectionobj.SerialObject.IsCOMPortOpen)
        {
            _connectionobj.SerialObject.RF_Remote_singleSetOff(_connectionobj.SerialObject.BS_MacID, remoteId);
        }
        else
        {
            _msgFile.singleSetOffRemoteId = remoteId;
        }
    }

    /// <summary>
    /// Same as Remote_SingleSetOff but sends the 1-second variant; this is the one IdentifyRemote
    /// calls.
    /// </summary>
    public void RF_Remote_singleSetOff_1Sec(string remoteId)
    {
        if (_connectionobj.SerialObject.IsCOMPortOpen)
        {
            _connectionobj.SerialObject.RF_Remote_singleSetOff_1Sec(_connectionobj.SerialObject.BS_MacID, remoteId);
        }
        else
        {
            _msgFile.singleSetOffRemoteId = remoteId;
        }
    }

    /// <summary>
    /// Like StartBinding, this sends nothing when the COM port is closed.
    /// </summary>
    public void Binding_Off()
    {
        if (_connectionobj.SerialObject.IsCOMPortOpen)
        {
            _connectionobj.SerialObject.RF_BaseStation_stopBinding(_connectionobj.SerialObject.BS_MacID);
        }
    }
}
