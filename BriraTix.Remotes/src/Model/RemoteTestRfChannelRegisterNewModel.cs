/*
 * Runs the remote binding session of the RF channel test over the serial base station.
 * RegisterStartBinding picks the first remote, clears the port buffer, starts binding, turns port
 * reading on and starts a one-shot 250 ms timer. Each tick calls RegisterRemote, which calls
 * Regisiter whenever the buffer queue holds anything. Regisiter stops binding, calls
 * SingleSetOffOtherRemotes when the queue is empty after clearing, waits 2.5 s and restarts
 * binding while TimerOn holds. Meanwhile the child window's close button is hidden and closing is
 * blocked, and RegisterRemote's finally lifts both on the UI thread. Closing the window runs
 * RegisterClose_Click, which clears TimerOn and disposes the timer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Prism.Ioc;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.ViewModel;
using Timer = System.Threading.Timer;


namespace BriraTix.Remotes.Model
{
    public class RemoteTestRfChannelRegisterNewModel : IRemoteTestRfChannelRegisterNewModel
    {
        #region Fields
        private string _remoteAddReadPortText;

        private string _remoteIdentifyExceptionCaught;

        private string _remoteIdentifyInvalidOperationText;

        private string _remoteIdentifyIoExceptionCaughtText;

        private readonly IContainerProvider _containerProvider;

        private readonly IConnectionModel _connectionobj;

        private readonly IRemotesModel _remoteobj;

        private readonly DisplayData _displayData;

        private readonly IMessages _message;

        private readonly ICustomLogger _customLogger;

        private readonly Window _objChildWindow;

        private readonly RemoteTestRfChannelViewModel _objtestchannelVm;

        private WindowDisableCloseButton _objDisableClosing;

        private HwndSource _hwndSource;

        private CloseButtonHider _objHideorShowCloseButton;

        public Hashtable ValidRemotes = new Hashtable();

        /// <summary>
        /// Stage moves through "Start", "Waiting", "Timer", "Close" and "" as the session advances.
        /// BsNextCommand holds "Single_SetOff", "Start_Binding" or "" during Regisiter.
        /// </summary>
        public string Stage, BsLastCommand, BsNextCommand, BsMacId, RemoteId;

        /// <summary>
        /// Shared between the timer thread and RegisterClose_Click. Once false, Regisiter no longer
        /// resumes reading or binding.
        /// </summary>
        public bool TimerOn;

        private Timer _updateTimer;

        #endregion
        /// <summary>
        /// The Closing handler is attached only when the messages service's ChildWindow is a
        /// Window; otherwise closing the popup does not reach RegisterClose_Click through this
        /// handler.
        /// </summary>
        public RemoteTestRfChannelRegisterNewModel(IContainerProvider containerProvider, RemoteTestRfChannelViewModel testRfChannelViewModelvm)
        {
            _containerProvider = containerProvider;
            _displayData = containerProvider.Resolve<DisplayData>("DisplayDataRfChannel");
            _connectionobj = containerProvider.Resolve<IConnectionModel>();
            _remoteobj = containerProvider.Resolve<IRemotesModel>();
            _message = containerProvider.Resolve<IMessages>();
            _objtestchannelVm = testRfChannelViewModelvm;
            _objChildWindow = _containerProvider.Resolve<IMessages>().ChildWindow as Window;

            if (_objChildWindow != null)
                _objChildWindow.Closing += objChildWindow_Closing;

            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        public delegate void BindingTimerDelegate(object source, System.Timers.ElapsedEventArgs e);

        /// <summary>
        /// Each text is fetched on first read and cached; a null from getMessage is not cached, so
        /// it is looked up again next time.
        /// </summary>
        public string RemoteIdentifyExceptionCaught => _remoteIdentifyExceptionCaught ?? (_remoteIdentifyExceptionCaught = _message.getMessage("ConnectionException"));

        public string RemoteIdentifyIoExceptionCaughtText => _remoteIdentifyIoExceptionCaughtText ?? (_remoteIdentifyIoExceptionCaughtText = _message.getMessage("ConnectionIOException"));

        public string RemoteIdentifyInvalidOperationText => _remoteIdentifyInvalidOperationText ?? (_remoteIdentifyInvalidOperationText = _message.getMessage("ConnectionInvalidOperationException"));

        public string RemoteAddReadPortText => _remoteAddReadPortText ?? (_remoteAddReadPortText = _message.getMessage("RemoteAddReadPortText"));

        public RemotesList RemoteRegisiterList { get; set; }


        public void RegisterStartBinding()
        {
            try
            {
                // Falls back to null when the code file lists no remotes.
                _remoteobj.CurrentRemote = (_remoteobj.CodeFileObject.RL.Count > 0) ? _remoteobj.CodeFileObject.RL[0] : null;
                Stage = "Start";
                _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
                if (_displayData.RemoteList.Count > 0)
                    _displayData.RemoteID = _displayData.RemoteList[0];
                // The buffer is cleared before binding starts. Reading is turned on only after
                // StartBinding, and the timer is started last, so the first poll sees the port
                // already reading.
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

        /// <summary>
        /// Raised on the UI thread. With RegisterkeyClickValue set, the two 4 s sleeps around
        /// PowerOffAllRemotes hold the close for about 8 s.
        /// </summary>
        private void objChildWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                CursorChanger.SetCursor(Cursors.Wait);
                RegisterClose_Click();

                if (_objtestchannelVm.RegisterkeyClickValue)
                {
                    System.Threading.Thread.Sleep(4000);
                    _connectionobj.SerialObject.PowerOffAllRemotes();
                    System.Threading.Thread.Sleep(4000);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
            finally
            {
                CursorChanger.SetCursor(null);

            }
        }


        public void SetTimerOn()
        {

            TimerOn = true;
            // Due in 250 ms with period Timeout.Infinite, so it fires once; UpdateCallback re-arms
            // it.
            _updateTimer = new Timer(UpdateCallback, null, 250, Timeout.Infinite);

        }

        private void UpdateCallback(object state)
        {
            RegisterRemote();
            // Re-armed only after the work returns, so the gap is counted from the end of the
            // work. After a Regisiter call with its 2.5 s sleep, the next poll comes about 2.75 s
            // later. Once RegisterClose_Click has disposed the timer, it is not re-armed.
            if (TimerOn) _updateTimer.Change(250, Timeout.Infinite);
        }

        private void RegisterRemote()
        {
            try
            {
                // Nothing queued means nothing to register; the finally below still runs on every
                // tick.
                if (_connectionobj.SerialObject.GetBufferQueue.Count > 0)
                {
                    Regisiter();
                }

            }
            catch (InvalidOperationException ex1)
            {
                System.Console.WriteLine(RemoteIdentifyInvalidOperationText, ex1);
                _customLogger.LogException(ex1);
            }
            catch (IOException ex)
            {
                System.Console.WriteLine(RemoteIdentifyIoExceptionCaughtText, ex);
                _customLogger.LogException(ex);
            }

            finally
            {
                // The close button and the closing hook belong to the UI thread, so they are reset
                // through the window's dispatcher. Both stay null until DisableWindowClosing has
                // run.
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _objHideorShowCloseButton?.Show();
                    if (_objDisableClosing != null) _objDisableClosing.allowClosing = true;
                }));
                CursorChanger.SetCursor(null);
            }
        }
        

        public void Regisiter()
        {
            try
            {
                CursorChanger.SetCursor(Cursors.Wait);
                // Reading is stopped and ProcessInProgress is set for the length of the
                // registration; both are restored after the wait.
                _connectionobj.SerialObject.Read_Port = false;
                _connectionobj.SerialObject.ProcessInProgress = true;
                // Queued, not awaited: the close button is hidden and closing is blocked on the UI
                // thread while this thread carries on.
                _objChildWindow?.Dispatcher.BeginInvoke(new Action(DisableWindowClosing));
                Stage = "Timer";
                this.BsNextCommand = "Single_SetOff";
                // The order is iremoveItemFromQueue, Binding_Off, then Port_ClearBuffer; the queue
                // count is checked only after all three.
                _connectionobj.SerialObject.iremoveItemFromQueue();
                Binding_Off();
                BsNextCommand = "Start_Binding";
                _connectionobj.SerialObject.Port_ClearBuffer();

                // SingleSetOffOtherRemotes is sent only when the queue is empty after the clear.
                if (_connectionobj.SerialObject.GetBufferQueue.Count <= 0)
                    _connectionobj.SerialObject.SingleSetOffOtherRemotes();
                // Blocks the timer thread for 2.5 s before reading resumes; no poll runs during
                // this wait. RegisterClose_Click run meanwhile has cleared TimerOn; reading and
                // binding then stay off.
                System.Threading.Thread.Sleep(2500);
                if (TimerOn) _connectionobj.SerialObject.Read_Port = true;
                Console.WriteLine(RemoteAddReadPortText, _connectionobj.SerialObject.Read_Port);
                _connectionobj.SerialObject.ProcessInProgress = false;
                // The serial object's CurrentRemote is emptied once this registration is done.
                _connectionobj.SerialObject.CurrentRemote = string.Empty;
                _objtestchannelVm.IsAnsweredEnabled = true;
                // If TimerOn was cleared during the wait, binding stays stopped; otherwise
                // StartBinding refreshes the messages and remote list.
                if (TimerOn) StartBinding();
                Stage = "Waiting";
                BsNextCommand = "";

            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Stage, Read_Port and TimerOn are set before Binding_Off is sent. If Binding_Off throws,
        /// the error is only written to the console and Stage stays "Close".
        /// </summary>
        public void RegisterClose_Click()
        {
            Stage = "Close";
            _connectionobj.SerialObject.Read_Port = false;
            TimerOn = false;
            _updateTimer?.Dispose();

            try
            {
                Binding_Off();
                Stage = "";
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(RemoteIdentifyExceptionCaught, ex);
            }
        }

        /// <summary>
        /// Resets the display to its idle look: no remote selected, the given message, an
        /// AntiqueWhite background and an enabled button.
        /// </summary>
        public void SetDisplayNormal(string message)
        {
            _displayData.RemoteID = "";
            _displayData.Message = message;
            _displayData.BackgroundColor = "AntiqueWhite";
            _displayData.ButtonEnable = true;
        }


        public void StartBinding()
        {
            // A fresh message bundle is built on each call, so the texts are read from the
            // messages service again every time binding starts.
            var obj = new RemoteTestRfChannelRegisterMessages(_containerProvider);
            _objtestchannelVm.MessageTitles = obj.RegisterRemoteTitle;
            _displayData.Message = obj.RegisterRemote;
            // Binding is started on the base station identified by BS_MacID, and the remote list
            // is then refreshed from availableArray.
            _connectionobj.SerialObject.RF_BaseStation_startBinding(_connectionobj.SerialObject.BS_MacID);
            _displayData.RemoteList = _remoteobj.CodeFileObject.availableArray;
            if (_displayData.RemoteList.Count > 0)
                _displayData.RemoteID = _displayData.RemoteList[0];
        }

        public void Remote_SingleSetOff(string remoteId)
        {
            _connectionobj.SerialObject.RF_Remote_singleSetOff(_connectionobj.SerialObject.BS_MacID, remoteId);
        }

        public void Remote_SingleSetOff_1Sec(string remoteId)
        {
            _connectionobj.SerialObject.RF_Remote_singleSetOff_1Sec(_connectionobj.SerialObject.BS_MacID, remoteId);
        }

        public void Binding_Off()
        {
            _connectionobj.SerialObject.RF_BaseStation_stopBinding(_connectionobj.SerialObject.BS_MacID);

        }


        /// <summary>
        /// RemoteRegisiterList must be assigned first; while it is null this throws
        /// NullReferenceException.
        /// </summary>
        public void RegisterItemToRemoteList(string remotemacid, int friendlynum, string remoteBattery)
        {
            RemoteRegisiterList.AddRemote(new Remote(friendlynum, remotemacid, remoteBattery));
        }

        /// <summary>
        /// Must run on the UI thread. The close-blocking hook is installed once, only when the window
        /// already has an HwndSource, that is, once it has been shown; later calls reuse it.
        /// </summary>
        private void DisableWindowClosing()
        {
            // A new CloseButtonHider replaces the previous one on every call.
            _objHideorShowCloseButton = new CloseButtonHider(_objChildWindow);
            _objHideorShowCloseButton.Hide();

            _hwndSource = PresentationSource.FromVisual(_objChildWindow) as HwndSource;

            if (_hwndSource != null)
            {
                if (_objDisableClosing == null)
                {
                    _objDisableClosing = new WindowDisableCloseButton();
                    _hwndSource.AddHook(_objDisableClosing.HwndSourceHook);
                }
                // The hook reads allowClosing; the finally in RegisterRemote sets it back to true.
                _objDisableClosing.allowClosing = false;
            }
        }
    }
}
