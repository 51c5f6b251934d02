/*
 * Registers remotes over the serial link. AddStartBinding clears the port buffer, starts binding
 * on the base station and starts a polling timer, and AddTimerEvent then handles one queued press
 * at a time. A press from a remote that is already stored is shown as a duplicate. Any other press
 * is stored under the number selected in the display's free-number list, and that number is
 * removed from the list. Each handled press ends with the remote switched off, binding restarted
 * and a new timer started, while addClose_Click (also run when the child window closes) saves the
 * codes file and stops reading, the timer and binding.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Remotes.Model;

/// <summary>
/// Runs the register flow: each newly pressed remote is assigned the number selected in the
/// display's free-number list.
/// </summary>
public class RemoteRfChannelRegisterModel : IRemoteRfChannelRegisterModel
{
    public delegate void BindingTimerDelegate(object source, ElapsedEventArgs e);

    public string BsLastCommand;
    public string BsMacId;
    public string BsNextCommand;
    public string RemoteId;
    public string Stage;
    /// <summary>
    /// Replaced on each AddStartBinding and used by SetTimerOn, AddTimerEvent, Timer_Off and
    /// addClose_Click.
    /// </summary>
    public RfChannelTimer TimerObject;
    public bool TimerOn;
    private readonly IConnectionModel _connectionobj;
    private readonly ICustomLogger _customLogger;
    private readonly IMessages _message;
    private readonly IRemotesModel _remoteobj;
    private readonly IContainerProvider _unityContainer;
    private DisplayData _displayData;
    private string _remoteIdentifyExceptionCaught;
    private string _remoteIdentifyIoExceptionCaughtText;
    private string _remoteIdentifyInvalidOperationText;


    /// <summary>
    /// Takes its display data from the registration named "DisplayDataRfChannel", not the one the
    /// identify flow resolves.
    /// </summary>
    public RemoteRfChannelRegisterModel(IContainerProvider containerProvider)
    {
        _unityContainer = containerProvider;
        _connectionobj = containerProvider.Resolve<IConnectionModel>();
        _remoteobj = containerProvider.Resolve<IRemotesModel>();
        _message = containerProvider.Resolve<IMessages>();
        _customLogger = containerProvider.Resolve<ICustomLogger>();
        _displayData = containerProvider.Resolve<DisplayData>("DisplayDataRfChannel");
    }

    /// <summary>
    /// The text is fetched once and cached; while getMessage returns null it is fetched again on
    /// every read, and the two properties below work the same way.
    /// </summary>
    public string RemoteIdentifyExceptionCaught
    {
        get { return _remoteIdentifyExceptionCaught ?? (_remoteIdentifyExceptionCaught = _message.getMessage("ConnectionException")); }
    }

    public string RemoteIdentifyIoExceptionCaughtText
    {
        get { return _remoteIdentifyIoExceptionCaughtText ?? (_remoteIdentifyIoExceptionCaughtText = _message.getMessage("ConnectionIOException")); }
    }

    public string RemoteIdentifyInvalidOperationText
    {
        get { return _remoteIdentifyInvalidOperationText ?? (_remoteIdentifyInvalidOperationText = _message.getMessage("ConnectionInvalidOperationException")); }
    }

    public void AddStartBinding()
    {
        try
        {
            // The current remote becomes the first stored remote, or null when none is stored.
            _remoteobj.CurrentRemote = _remoteobj.CodeFileObject.RL.ToList().Count > 0 ? _remoteobj.CodeFileObject.RL[0] : null;

            // Closing is hooked only when ChildWindow is a Window; otherwise addClose_Click must
            // be called directly to end the session.
            var objChildWindow = _unityContainer.Resolve<IMessages>().ChildWindow as Window;
            if (objChildWindow != null)
            {
                objChildWindow.Closed += objChildWindow_Closed;
            }

            Stage = "Start";
            // A new timer object is created for each session; addClose_Click disposes it.
            TimerObject = new RfChannelTimer();
            // RemoteID is preselected from the first free number; with an empty free list it keeps
            // whatever value it had.
            _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
            if (_displayData.RemoteList.Count > 0)
            {
                _displayData.RemoteID = _displayData.RemoteList[0];
            }

            // Only the port buffer is cleared; items already in GetBufferQueue stay and are taken
            // by the first poll.
            _connectionobj.SerialObject.Port_ClearBuffer();
            StartBinding();
            _connectionobj.SerialObject.Read_Port = true;
            SetTimerOn();
            Stage = "Waiting";
        }
        catch (Exception ex)
        {
            Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
            _customLogger.LogException(ex);
        }
    }

    private void objChildWindow_Closed(object sender, EventArgs e)
    {
        addClose_Click();
    }

    public void AddTimerEvent(object source, ElapsedEventArgs e)
    {
        try
        {
            // With an empty queue the tick returns without changing anything.
            if (_connectionobj.SerialObject.GetBufferQueue.Count > 0)
            {
                Stage = "Timer";
                // BsNextCommand moves from "Single_SetOff" to "Start_Binding" after the
                // switch-off, and back to "" once waiting resumes.
                BsNextCommand = "Single_SetOff";
                var remoteAddMessages = new RemoteAddMessages(_unityContainer);
                // The polling timer is disposed before handling a press and a new one is started
                // by SetTimerOn afterwards, so presses are handled one at a time.
                TimerObject.DisposeTimer();

                // Reading stops while the press is handled, so no new presses are queued until it
                // is turned back on.
                _connectionobj.SerialObject.Read_Port = false;
                var remoteIdentReceived = _connectionobj.SerialObject.iremoveItemFromQueue();

                // A null item turns port reading back on and restarts the polling timer before
                // returning.
                if (remoteIdentReceived == null)
                {
                    _connectionobj.SerialObject.Read_Port = true;
                    SetTimerOn();
                    Stage = "Waiting";
                    return;
                }

                // A remote already in the file is shown as a duplicate and is not added again.
                if (_remoteobj.CodeFileObject.checkIfRemoteIdInFile(_remoteobj.CodeFileObject.RL,
                        remoteIdentReceived.RemoteID))
                {
                    var friendly =
                        _remoteobj.CodeFileObject.getFriendly(_remoteobj.CodeFileObject.RL,
                            remoteIdentReceived.RemoteID);
                    // For a duplicate the display shows the stored remote's friendly value rather
                    // than its raw ID.
                    _displayData.RemoteID = friendly.ToString();
                    _displayData.Message = remoteAddMessages.RemoteAlreadyExists;
                    _displayData.BackgroundColor = "Crimson";
                    _displayData.ButtonEnable = false;
                }
                else if (int.TryParse(_displayData.RemoteID, out _))
                {
                    var selectedRemote = _displayData.RemoteID;
                    // The selected entry must parse as an integer; it is added to the stored list
                    // and taken off the free list.
                    _remoteobj.CodeFileObject.addItemToRemoteList(remoteIdentReceived.RemoteID, Convert.ToInt32(selectedRemote),
                        remoteIdentReceived.RemoteBattery);
                    _remoteobj.CodeFileObject.deleteItemFromAvailableList(_remoteobj.CodeFileObject.availableArray,
                        Convert.ToInt32(selectedRemote));

                    _displayData.Message = remoteAddMessages.RemoteAdded;
                    _displayData.BackgroundColor = "Green";
                    _displayData.ButtonEnable = false;
                    // The free list is reassigned after the number was removed, so the display
                    // picks up the shortened list.
                    _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
                }

                // The result stays on screen for 4 seconds before the remote is switched off and
                // binding restarts.
                Thread.Sleep(4000);
                Remote_SingleSetOff(remoteIdentReceived.RemoteID);
                BsNextCommand = "Start_Binding";

                _connectionobj.SerialObject.Port_ClearBuffer();
                Thread.Sleep(1000);
                // addClose_Click sets Stage to "Close" and then "", so a window closed during the
                // two sleeps makes this return without restarting binding, reading or the timer.
                if (Stage != "Timer")
                {
                    return;
                }

                // StartBinding preselects the first free number, but SetDisplayNormal clears
                // RemoteID right after, which is why it is set again below.
                StartBinding();

                SetDisplayNormal(remoteAddMessages.Default);
                _connectionobj.SerialObject.Read_Port = true;
                SetTimerOn();
                Stage = "Waiting";
                BsNextCommand = "";

                // Preselects the lowest remaining free number after SetDisplayNormal cleared
                // RemoteID.
                if (_displayData.RemoteList.Count > 0)
                {
                    _displayData.RemoteID = _displayData.RemoteList[0];
                }
            }
        }
        catch (IOException exception)
        {
            Console.WriteLine(RemoteIdentifyIoExceptionCaughtText, exception);
            _customLogger.LogException(exception);
        }
        catch (InvalidOperationException exception)
        {
            Console.WriteLine(RemoteIdentifyInvalidOperationText, exception);
            _customLogger.LogException(exception);
        }
    }

    /// <summary>
    /// The codes file is written here when the window closes.
    /// </summary>
    public void addClose_Click()
    {
        // Stage is changed first so a handler paused in its sleeps stops at its Stage check
        // instead of restarting the session.
        Stage = "Close";
        _remoteobj.CodeFileObject.WriteCodesFile(_remoteobj.CodeFileObject.RL);
        _connectionobj.SerialObject.Read_Port = false;
        TimerObject?.DisposeTimer();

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

    public string FindItemInGrid(string itemToFind)
    {
        ((CollectionView)_remoteobj.Remotes).IndexOf(_remoteobj.CodeFileObject.RL.GetRemote(itemToFind));
        return "";
    }

    /// <summary>
    /// The normal background here is "AntiqueWhite", whereas the identify display uses "Hidden".
    /// </summary>
    public void SetDisplayNormal(string message)
    {
        _displayData.RemoteID = "";
        _displayData.Message = message;
        _displayData.BackgroundColor = "AntiqueWhite";
        _displayData.ButtonEnable = true;
    }

    /// <summary>
    /// TimerObject must already have been created by AddStartBinding; called earlier, this throws a
    /// NullReferenceException.
    /// </summary>
    public void SetTimerOn()
    {
        var bindingTimerDelegate = new BindingTimerDelegate(AddTimerEvent);
        TimerObject.SetTimer(bindingTimerDelegate, 1000);
    }

    /// <summary>
    /// Unlike addClose_Click, this does not guard against a null TimerObject.
    /// </summary>
    public void Timer_Off()
    {
        TimerObject.DisposeTimer();
    }

    /// <summary>
    /// Unlike the identify model, these calls do not check whether the COM port is open.
    /// </summary>
    public void StartBinding()
    {
        _connectionobj.SerialObject.RF_BaseStation_startBinding(_connectionobj.SerialObject.BS_MacID);
        _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
        if (_displayData.RemoteList.Count > 0)
        {
            _displayData.RemoteID = _displayData.RemoteList[0];
        }
    }

    public void Remote_SingleSetOff(string remoteId)
    {
        _connectionobj.SerialObject.RF_Remote_singleSetOff(_connectionobj.SerialObject.BS_MacID, remoteId);
    }

    public void Binding_Off()
    {
        _connectionobj.SerialObject.RF_BaseStation_stopBinding(_connectionobj.SerialObject.BS_MacID);
    }
}
