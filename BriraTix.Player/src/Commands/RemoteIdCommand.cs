/*
 * Shows which enrolled user a pressed remote belongs to, without changing any assignment. Execute
 * clears the serial buffer and opens the identify popup. When the base station is connected, it
 * also starts receiving answers and sets the shared popup timer to call IdentifyRemoteTimer with
 * an interval of 200. Each tick takes one reply, maps it to a friendly number, looks the number up
 * among enrolled users, fills in the popup, flashes the remote and restarts the timer. The
 * player's answering timer is paused while the popup is open.
 */
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BriraTix.Player.Commands
{
    public class RemoteIdCommand : IRemoteIdCommand
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ISerialClass _quatetroSerial;
        private readonly IPlayerViewModel _playerViewModel;
        private readonly IConnectionModel _baseStationConnected;
        private readonly IMessages _msgFile;
        private readonly ICustomLogger _customLogger;

        private string? _remoteIdenitifyMessage;
        private string RemoteIdenitifyMessage
        {
            get {
                return _remoteIdenitifyMessage ??= _msgFile.getMessage("RemoteIdenitifyMessage");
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

        private string? _remoteAssignedToMessage;
        private string RemoteAssignedToMessage
        {
            get
            {
                return _remoteAssignedToMessage ??= _msgFile.getMessage("RemoteAssignedToMessage");
            }
        }

        private string? _remoteNotAssignedMessage;
        private string RemoteNotAssignedMessage
        {
            get
            {
                return _remoteNotAssignedMessage ??= _msgFile.getMessage("RemoteNotAssignedMessage");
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

        /// <summary>
        /// Always executable, unlike the change command, which waits for pending user updates.
        /// </summary>
        public bool CanExecute(object? parameter) { return true; }
        public event EventHandler? CanExecuteChanged;
        public RemoteIdCommand(IContainerProvider containerProvider, IPlayerViewModel playerViewModel, ISerialClass serialClass, IConnectionModel connectionModel, IMessages messages, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _playerViewModel = playerViewModel;
            _quatetroSerial = serialClass;
            _baseStationConnected = connectionModel;
            _msgFile = messages;
            _customLogger = customLogger;
        }

        public void Execute(object? user)
        {
            try
            {
                // Clears earlier presses, so the popup only reports remotes pressed after it
                // opened.
                _quatetroSerial.Port_ClearBuffer();
                _playerViewModel.IsCloseButtonEnabled = true;
                _playerViewModel.StatusTopLeftDisplayRemote = true;

                _customLogger.Log("QUATETRO tracker -- Setup id remote view dialog.", Category.Debug, Priority.Low);
                Window? win = new()
                {
                    Content = new IdentifyPopupView(_containerProvider.Resolve<IPlayerViewModel>()),
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    AllowsTransparency = true,
                    Background = Brushes.Transparent,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Owner = Application.Current.Windows.Cast<Window>()!.SingleOrDefault(x => x.IsActive),
                    Name = "RemoteId"
                };

                // The handler removes itself on the first close event, so a later popup's close
                // event cannot reach this window.
                EventHandler? handler = null;
                handler = delegate
                {
                    _containerProvider.Resolve<IPlayerViewModel>().CloseIdentifyPopupViewEvent -= handler;
                    if (win == null) return;
                    _customLogger.Log("QUATETRO tracker -- Close id remote view.", Category.Debug, Priority.Low);
                    win.Close();
                };
                _containerProvider.Resolve<IPlayerViewModel>().CloseIdentifyPopupViewEvent += handler;

                // When disconnected, the popup still opens, but no timer is set and the popup
                // keeps whatever text the view model held.
                if (_baseStationConnected.IsConnected)
                {
                    _playerViewModel.PopupMsg = RemoteIdenitifyMessage;
                    _playerViewModel.PopupFirstName = " ";
                    _playerViewModel.PopupLastName = " ";
                    _playerViewModel.PopupRemoteId = " ";
                    _quatetroSerial.StartReceivingAnswers();
                    _containerProvider.Resolve<IPlayerPopupTimer>().setTimer(IdentifyRemoteTimer, 200);
                }
                _customLogger.Log("QUATETRO tracker -- Open id remote view dialog.", Category.Debug, Priority.Low);
                // The player's answering timer reads the same queue, so it waits while the popup is open.
                _playerViewModel.DisposePlayerAnsweringTimer();
                win.ShowDialog();
                _playerViewModel.StartPlayerAnsweringTimer();
            }
            catch (Exception exc) 
            {
                _customLogger.LogExceptionDisplayCustomText(exc, GenericErrorMessage);
            }

        }

        /// <summary>
        /// An empty queue or a null reply returns with the timer still running. Otherwise the timer
        /// is stopped during handling and restarted at the end. Example: friendly 7 held by one
        /// user shows the assigned-to text and that user's name. If no user holds 7, the
        /// not-assigned text is shown. If two or more users hold it, the text stays blank.
        /// </summary>
        private void IdentifyRemoteTimer(Object source, System.Timers.ElapsedEventArgs e)
        {
            if (_quatetroSerial.GetBufferQueue.Count <= 0) return;

            IRemote_Answer? reply = _quatetroSerial.iremoveItemFromQueue();
            if (reply == null) return;

            _containerProvider.Resolve<IPlayerPopupTimer>().stop();
            _playerViewModel.IsCloseButtonEnabled = false;

            IRemote_Answer remote = (reply);
            int remoteint = _containerProvider.Resolve<IRemotesModel>().CodeFileObject.getFriendly(_containerProvider.Resolve<IRemotesModel>().CodeFileObject.RL!, remote.RemoteID);
            string newpopupmsg = " ";
            string fname = " ";
            string lname = " ";
            // A friendly number of 0 starts with the not-found text. The lookup below still runs
            // with "0", and a single user holding "0" would replace that text.
            if (remoteint == 0) { newpopupmsg = RemoteNotFoundMessage; }
            List<IDbUser> res = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Where(p => p.Remote == remoteint.ToString()).ToList();
            if (res.Count() == 1)
            {
                IDbUser assignedUser = res.First();
                fname = assignedUser.FirstName;
                lname = assignedUser.LastName;
                newpopupmsg = RemoteAssignedToMessage;
            }
            else if (!res.Any() && remoteint != 0)
            {
                newpopupmsg = RemoteNotAssignedMessage;
            }
            // Flashes the remote red briefly. The call takes no remote id.
            _quatetroSerial.Remote_Set_Answer_Red_Short();
            _playerViewModel.PopupMsg = newpopupmsg;
            _playerViewModel.PopupFirstName = fname;
            _playerViewModel.PopupLastName = lname;
            // The friendly number is shown even when it is 0.
            _playerViewModel.PopupRemoteId = remoteint.ToString();

            _playerViewModel.IsCloseButtonEnabled = true;
            _playerViewModel.StatusTopLeftDisplayRemote = false;
            // Restarts polling, so further presses in the same popup are reported.
            _containerProvider.Resolve<IPlayerPopupTimer>().start();
        }
    }
}
