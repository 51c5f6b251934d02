/*
 * Opens a serial base-station connection configured from an XML file and then keeps watching it.
 * The constructor resolves config, messages and logger from the container. DoConnectingWork then
 * reads the channel and clicker type, may rewrite the clicker type and restart, calls Connect and
 * starts two dispatcher timers. Connect resolves a serial object, fills in its port, type, channel
 * and keep-alive values, and opens the port and the base station. The 3-second timer reports a
 * dropped port through IsConnected, and the 5-second timer calls Connect again while the port is
 * closed, with listeners told of changes through ConnectionStatusChanged.
 */
namespace BriraTix.Connection.Model
{
    using System;
    using System.Windows.Threading;
    using Core.Infrastructure;
    using Core.Interface;
    using Prism.Ioc;

    /// <summary>
    /// Periodic timer contract used for the status poll and reconnect loops; the nested
    /// DispatcherTimerWrapper is the only implementation shown.
    /// </summary>
    public interface ITimer
    {
        event EventHandler Tick;
        void Start();
        void Stop();
    }

    public class ConnectionModel : IConnectionModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly string _fileLocation;
        private readonly IMessages _msgFile;
        private readonly IQuatetroConfig _sisConfig;
        /// <summary>
        /// Both timers wrap DispatcherTimer, so their ticks run on the dispatcher of the thread
        /// that created the model: every 3 seconds here for polling, every 5 seconds below for
        /// reconnecting.
        /// </summary>
        private readonly ITimer _timer = new DispatcherTimerWrapper(new TimeSpan(0, 0, 3));
        private readonly ITimer _timerReconnect = new DispatcherTimerWrapper(new TimeSpan(0, 0, 5));
        private string _connectionExceptionCaughtText;
        private string _connectionInvalidOperationExceptionText;
        private string _connectionIoExceptionText;
        private string _serialPortConnectionErrorMessage;
        private string _configFileChannel;
        /// <summary>
        /// Last status reported through the IsConnected setter; the getter ignores it and reads the
        /// live port state, so the two can differ until the poll timer brings them back in line.
        /// </summary>
        private bool _isConnected;
        private string _varclickerType;

        /// <summary>
        /// The connection attempt and both timers start before the constructor returns, so the
        /// container must already resolve config, message, logger and serial types at this point.
        /// </summary>
        public ConnectionModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
            _msgFile = containerProvider.Resolve<IMessages>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            _fileLocation = _sisConfig.xmlFileName;
            DoConnectingWork();
        }

        /// <summary>
        /// Each message text is fetched on first read and cached in its field; a null result is not
        /// cached and is fetched again on the next read.
        /// </summary>
        public string SerialPortConnectionErrorMessage => _serialPortConnectionErrorMessage ??=
            _msgFile.getMessage("SerialPortConnectionError");

        public string ConnectionIOExceptionText => _connectionIoExceptionText ??=
            _msgFile.getMessage("ConnectionIOException");

        public string ConnectionInvalidOperationExceptionText => _connectionInvalidOperationExceptionText ??=
            _msgFile.getMessage("ConnectionInvalidOperationException");

        public string ConnectionExceptionCaughtText => _connectionExceptionCaughtText ??=
            _msgFile.getMessage("ConnectionException");

        #region Method

        /// <summary>
        /// Reads the channel and clicker type first because Connect copies both into the serial
        /// object. An exception escaping any step, including the XML reads, is logged and leaves
        /// both timers unstarted, so no reconnect loop runs.
        /// </summary>
        public void DoConnectingWork()
        {
            try
            {
                _configFileChannel = ReadXml.GetChannel(_fileLocation);
                _varclickerType = ReadXml.GetClickerType(_fileLocation);

                // A clicker type of "12" is rewritten to "14" in the config, flagged for restart
                // and the player restarted; execution then continues into Connect with the value
                // read before the rewrite.
                if (string.Equals(_varclickerType, "12", StringComparison.InvariantCultureIgnoreCase))
                {
                    _customLogger.Log("Quatetro Specific was configured for IR and changed to RF", Category.Warn,
                        Priority.High);
                    _sisConfig.UpdateConfigValue("//training_module//clicker_type",
                        "14");
                    _sisConfig.IsRestart = "Yes";
                    RestartUtils.RestartPlayerWithUpdates(false, false);
                }

                // Connect runs before the timers are wired, so the first poll and reconnect ticks
                // come 3 and 5 seconds after this initial attempt.
                Connect();
                _timer.Tick += OnTimerTick;
                _timer.Start();

                _timerReconnect.Tick += OnReconnectTimerTick;
                _timerReconnect.Start();
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        public ISerialClass SerialObject { get; set; }

        /// <summary>
        /// Getter reports the live port state and turns any exception, such as the
        /// NullReferenceException from a null SerialObject, into false after logging it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    return SerialObject.IsCOMPortOpen;
                }
                catch (Exception exception)
                {
                    _customLogger.LogException(exception);
                    return false;
                }
            }
            // Setter only stores the flag and raises ConnectionStatusChanged when the value
            // differs, so assigning the same value again sends no event.
            set
            {
                if (_isConnected != value)
                {
                    _isConnected = value;
                    ConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ConnectionStatusChanged;

        public void Connect()
        {
            InitializeSerialObject();

            // These assignments sit outside the try below, so a failing port lookup or number
            // conversion propagates to the caller instead of setting IsConnected to false.
            SerialObject.ClickerPort = SerialObject.GetSerialPortNumber();
            SerialObject.ClickerType = _varclickerType;
            // The decimal channel from the config becomes lowercase hex padded to two digits: "5"
            // gives "05", "26" gives "1a"; a non-numeric value throws FormatException.
            SerialObject.ConfigFile_BSChannel =
                Convert.ToString(Convert.ToInt64(_configFileChannel), 16).PadLeft(2, '0');
            // The timeout setting is scaled by 60 × 1000, i.e. treated as minutes and stored as
            // milliseconds: "2" gives 120000.
            SerialObject.BS_KeepAliveTime = Convert.ToDouble(_sisConfig.getConfigValue("//settings//clicker_activate_timeout")) * 60 * 1000;

            try
            {
                SerialObject.Port_Open();
                // The base station is opened only after the port reports open; if the port stays
                // closed without throwing, IsConnected is not assigned and keeps its previous
                // value.
                if (SerialObject.IsCOMPortOpen)
                {
                    SerialObject.RF_BS_Open();

                    IsConnected = true;
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException counts as an ordinary failed attempt and is not logged, unlike
                // the two cases below.
                IsConnected = false;
            }
            catch (System.InvalidOperationException exception)
            {
                IsConnected = false;
                _customLogger.LogException(exception);
            }
            catch (Exception exception)
            {
                IsConnected = false;
                _customLogger.LogException(exception);
            }
        }

        /// <summary>
        /// Drops the reference to any previous serial object and takes whatever the container
        /// resolves for ISerialClass.
        /// </summary>
        private void InitializeSerialObject()
        {
            if (SerialObject != null)
                SerialObject = null;

            SerialObject = _containerProvider.Resolve<ISerialClass>();
        }

        /// <summary>
        /// Acts only when the live port is closed but the cached status is still true. Example:
        /// port drops while cached is true, so the setter stores false and raises the event; on
        /// later ticks cached is false and nothing happens.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs args)
        {
            if (!IsConnected && _isConnected != IsConnected)
            {
                IsConnected = false;
            }
        }

        /// <summary>
        /// While the port is closed the reconnect timer is stopped during Connect and restarted
        /// after, so the next attempt is timed a full 5 seconds from when this one finishes.
        /// </summary>
        private void OnReconnectTimerTick(object sender, EventArgs args)
        {
            if (!IsConnected)
            {
                _timerReconnect.Stop();
                Connect();
                _timerReconnect.Start();
            }
        }

        #endregion Method

        /// <summary>
        /// Adapts DispatcherTimer to ITimer by forwarding Tick subscriptions and Start/Stop calls
        /// to the wrapped timer.
        /// </summary>
        private class DispatcherTimerWrapper : ITimer
        {
            private readonly DispatcherTimer _timer;

            public DispatcherTimerWrapper(TimeSpan interval)
            {
                _timer = new DispatcherTimer
                {
                    Interval = interval
                };
            }

            public event EventHandler Tick
            {
                add => _timer.Tick += value;
                remove => _timer.Tick -= value;
            }

            public void Start() => _timer.Start();
            public void Stop() => _timer.Stop();
        }
    }
}
