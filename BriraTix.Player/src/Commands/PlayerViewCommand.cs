/*
 * Opens the training player in its own WPF window, with at most one open at a time. It first
 * checks that users and courses are enrolled, that a facilitator is chosen where the configuration
 * requires one, and that the serial port is open in clicker mode. A failed enrolment or
 * facilitator check shows a warning and navigates the main content region to the course or user
 * view. A closed serial port only shows a warning. The window is placed on a second monitor or the
 * primary screen according to the configuration, and is sized from the main window's scale
 * factors. Its event handlers dim and disable the main window while the player runs and block
 * closing unless the player view model allows it. On close they undo the session timeout and
 * feedback-view changes.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Player.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Application = System.Windows.Application;
using Cursors = System.Windows.Input.Cursors;

namespace BriraTix.Player.Commands
{
    public class PlayerViewCommand : IPlayerViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ITokenManager _tokenManager;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// The course a kiosk opens the player on; null for a guided session.
        /// </summary>
        private string KioskCourseCode;
        /// <summary>
        /// Scale factors read from the main window at each Execute; screen pixel sizes are divided
        /// by them to get the player window's position and size.
        /// </summary>
        private double _dpiWidthFactor;
        private double _dpiHeightFactor;
        /// <summary>
        /// Message texts fetched from the message file on first use by the properties below and
        /// then cached; a null lookup result is fetched again on the next access.
        /// </summary>
        private string _playerPresentationInformationMessage;
        private string _playerSelectFacilitatorMessage;
        private string _playerStopPresentationButtonMessage;

        public PlayerViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _msgFile = _containerProvider.Resolve<IMessages>();
            _quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _tokenManager = _containerProvider.Resolve<ITokenManager>();
        }

        public string PlayerSelectFacilitatorMessage => _playerSelectFacilitatorMessage ??=
          _msgFile.getMessage("PlayerSelectFacilitatorMessage");

        public string PlayerPresentationInformationMessage => _playerPresentationInformationMessage ??=
            _msgFile.getMessage("PlayerPresentationInformationMessage");

        public string PlayerStopPresentationButtonMessage => _playerStopPresentationButtonMessage ??=
            _msgFile.getMessage("PlayerStopPresentationButtonMessage");

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter's string form becomes the kiosk course code, and it is null when nothing
        /// is passed. The wait cursor set first is cleared on each exit path and once more at the
        /// end.
        /// </summary>
        public void Execute(object course)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            DisplayScaleFactor.GetScaleFactor(Application.Current.MainWindow, out _dpiWidthFactor,
                out _dpiHeightFactor);
            KioskCourseCode = course?.ToString();
            var windowNotExist = true;

            // Any open window named TrainingWindow, the name the player window gets further down,
            // stops a second player from opening; the command then only resets the cursor.
            foreach (Window window in Application.Current.Windows.Cast<Window>().Where(window =>
                         window.Name == "TrainingWindow"))
                windowNotExist = false;

            if (windowNotExist)
            {
                // Both enrolment lists must hold at least one entry, otherwise the else branch
                // warns and redirects.
                if (_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Any() &&
                    _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Any())

                {
                    // A missing network is only logged; the player still opens.
                    if (!NetworkInterface.GetIsNetworkAvailable())
                        _customLogger.Log("No internet connection", Category.Info, Priority.High, GetType());
                    IAppState appState;

                    var quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
                    // These config values must equal "yes" exactly, unlike the case-insensitive
                    // checks in the window handlers. With a facilitator required, none chosen and
                    // self-service off, the user is sent to the user view instead.
                    if (quatetroConfig.getConfigValue("//training_module//facilitator_required") == "yes" &&
                        _containerProvider.Resolve<IUserViewModel>().FacilitatorUser == null &&
                        _quatetroConfig.getConfigValue("//training_module//selfservice_mode") != "yes")
                    {
                        Mouse.OverrideCursor = null;
                        _customLogger.LogMessageBox(PlayerSelectFacilitatorMessage,
                            Category.Warn,
                            Priority.High);


                        // Clearing this flag stops every later step, so no window is built after
                        // the redirect.
                        windowNotExist = false;

                        var vmm = _containerProvider.Resolve<IGBTViewModel>();
                        if (vmm != null) vmm.strRedirectViewURI = string.Empty;
                        _regionManager.RequestNavigate("MainContentRegionName", new Uri("UserView", UriKind.Relative));
                    }

                    appState = _containerProvider.Resolve<IAppState>();

                    // In clicker mode, compared in upper case, the serial port must already be
                    // open; otherwise a warning is shown and nothing more happens.
                    if (windowNotExist && appState.PlayMode.ToUpper() == "CLICKER" &&
                        !_containerProvider.Resolve<ISerialClass>().IsCOMPortOpen)
                    {
                        Mouse.OverrideCursor = null;
                        var bsNotConnected = _msgFile.getMessage("PlayerBsDisconnected");
                        _customLogger.LogMessageBox(bsNotConnected, Category.Warn, Priority.High);
                        windowNotExist = false;
                    }

                    if (windowNotExist)
                    {
                        //save playlist and group if not in self-service mode
                        if (_quatetroConfig.getConfigValue("//training_module//selfservice_mode") != "yes")
                        {
                            // Outside self-service mode, the current playlist and group are saved
                            // under fixed names before the player starts.
                            _containerProvider.Resolve<ISavePlaylistCommand>().Execute("QUATETRO-LastPlaylist-QUATETRO");
                            _containerProvider.Resolve<ISaveGroupCommand>().Execute("QUATETRO-LastGroup-QUATETRO");
                        }

                        var win = new Window { Content = new PlayerView(_containerProvider.Resolve<IPlayerViewModel>()) };
                        // If the player regions are still registered from an earlier window (it
                        // keeps its region manager), all six are removed so the new PlayerView can
                        // register them again under the same names.
                        if (!_containerProvider.Resolve<IRegionManager>().Regions
                                .ContainsRegionWithName("PlayerHtmlRegion"))
                            RegionManager.SetRegionManager(win, _containerProvider.Resolve<IRegionManager>());
                        else
                        {
                            foreach (var region in new[] { "PlayerHtmlRegion", "PlayerPauseRegion", "UserMid-PlayerRegion",
                                         "EnrolledUser-PlayerCommandRegion", "EnrolledUser-PlayerRegion", "EnrolledUser-PlayerCourseRegion" })
                                _containerProvider.Resolve<IRegionManager>().Regions.Remove(region);
                            RegionManager.SetRegionManager(win,
                                _containerProvider.Resolve<IRegionManager>());
                        }

                        var showDisplayOn = 0;

                        // The first run of digits in display_show_on picks the screen number; for
                        // example "DISPLAY2" gives 2, and a value with no digits leaves 0.
                        var match = Regex.Match(
                            _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//display_show_on")
                                .ToUpper(), @"(\d+)");
                        if (match.Success) showDisplayOn = int.Parse(match.Groups[1].Value);
                        // Any number other than 1, including 0, uses another screen when more than
                        // one exists; with a single screen the primary branch runs whatever the
                        // setting.
                        if (showDisplayOn != 1 && Screen.AllScreens.Length > 1)
                        {
                            //Second Screen
                            var showOnMonitorName = _containerProvider.Resolve<IQuatetroConfig>()
                                .getConfigValue("//training_module//display_show_on");
                            // The raw config text is searched for in each device name; if no name
                            // contains it, the second entry of AllScreens is used.
                            var secondScreen = Screen.AllScreens.FirstOrDefault(screen =>
                                screen.DeviceName.Contains(showOnMonitorName)) ?? Screen.AllScreens[1];
                            _containerProvider.Resolve<IPlayerViewModel>().CurrentScreen = secondScreen;
                            if (_containerProvider.Resolve<IQuatetroConfig>()
                                    .getConfigValue("//training_module//display_resolution").ToUpper() == "FULL SCREEN")
                            {
                                win.WindowStyle = WindowStyle.None;
                                win.WindowState = WindowState.Normal;
                                // Making the main window the owner keeps the player above it and
                                // ties the player's minimizing and closing to it.
                                win.Owner = Application.Current.MainWindow;
                                win.ResizeMode = ResizeMode.NoResize;
                            }
                            else
                            {
                                win.WindowStyle = WindowStyle.SingleBorderWindow;
                                win.WindowState = WindowState.Normal;
                                win.Owner = Application.Current.MainWindow;
                            }

                            win.WindowStartupLocation = WindowStartupLocation.Manual;
                            // Working-area pixels are divided by the scale factors; with a factor
                            // of 1.5, a working area starting at x = 1920 and 1920 wide gives Left
                            // 1280 and Width 1280.
                            win.Left = secondScreen.WorkingArea.Left / _dpiWidthFactor;
                            win.Top = secondScreen.WorkingArea.Top / _dpiHeightFactor;
                            win.Height = secondScreen.WorkingArea.Height / _dpiHeightFactor;
                            win.Width = secondScreen.WorkingArea.Width / _dpiWidthFactor;
                        }
                        else
                        {
                            //Primary screen
                            _containerProvider.Resolve<IPlayerViewModel>().CurrentScreen = Screen.PrimaryScreen;

                            if (_containerProvider.Resolve<IQuatetroConfig>()
                                    .getConfigValue("//training_module//display_resolution").ToUpper() == "FULL SCREEN")
                            {
                                win.WindowStyle = WindowStyle.None;
                                win.WindowState = WindowState.Normal;
                                win.Owner = Application.Current.MainWindow;
                                win.ResizeMode = ResizeMode.NoResize;
                                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                // In full screen the primary size uses the raw working-area pixels
                                // without the scale factors; the window is maximized after Show in
                                // any case.
                                win.Height = Screen.PrimaryScreen.WorkingArea.Height;
                                win.Width = Screen.PrimaryScreen.WorkingArea.Width;
                            }
                            else
                            {
                                win.WindowStyle = WindowStyle.SingleBorderWindow;
                                win.WindowState = WindowState.Normal;
                                win.Owner = Application.Current.MainWindow;
                                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                win.Height = Screen.PrimaryScreen.WorkingArea.Height / _dpiHeightFactor;
                                win.Width = Screen.PrimaryScreen.WorkingArea.Width / _dpiWidthFactor;
                            }
                        }


                        // This name is what the check at the top of Execute looks for.
                        win.Name = "TrainingWindow";
                        win.Closing += win_Closing;
                        win.Closed += win_Closed;
                        win.Loaded += win_Loaded;
                        win.StateChanged += win_StateChanged;
                        var viewModel = _containerProvider.Resolve<IPlayerViewModel>();
                        // The handler is declared before it is assigned so the lambda can remove
                        // itself. It closes the window on the first ClosePlayerViewEvent and
                        // detaches, so later events do not reach this window.
                        EventHandler handler = null;
                        handler = (a, e) =>
                        {
                            viewModel.ClosePlayerViewEvent -= handler;
                            if (win != null) win.Close();
                        };
                        viewModel.ClosePlayerViewEvent += handler;

                        try
                        {
                            win.Title = "Alchemy Player Training";
                            // Show returns without waiting for the window to close, so Execute
                            // finishes while the player runs.
                            win.Show();

                            // Full screen becomes Maximized only after Show, once the window sits
                            // on its chosen screen, so it maximizes there; win_StateChanged keeps
                            // it maximized afterwards.
                            if (_containerProvider.Resolve<IQuatetroConfig>()
                                    .getConfigValue("//training_module//display_resolution").ToUpper() == "FULL SCREEN")
                            {
                                win.WindowStyle = WindowStyle.None;
                                win.WindowState = WindowState.Maximized;
                            }

                            win.Activate();
                            Mouse.OverrideCursor = null;
                        }
                        catch (Exception ex)
                        {
                            // Failures from showing or activating are logged, not rethrown, and
                            // the cursor is reset.
                            Mouse.OverrideCursor = null;
                            _customLogger.LogException(ex);
                        }
                    }
                }
                else
                {
                    // The warning comes first, then the view for fixing the missing data is
                    // chosen. An empty course list leads to the course view whether or not users
                    // are enrolled, and only an empty user list leads to the user view.
                    Mouse.OverrideCursor = null;
                    _customLogger.LogMessageBox(PlayerPresentationInformationMessage, Category.Warn,
                        Priority.High);

                    var vmm = _containerProvider.Resolve<IGBTViewModel>();

                    if (!_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Any() &&
                        !_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList")
                            .Any())
                    {
                        if (vmm != null) vmm.strRedirectViewURI = "CourseView";
                        _regionManager.RequestNavigate("MainContentRegionName",
                            new Uri("CourseView", UriKind.Relative));
                    }
                    else if (!_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList")
                                 .Any())
                    {
                        if (vmm != null) vmm.strRedirectViewURI = "CourseView";
                        _regionManager.RequestNavigate("MainContentRegionName",
                            new Uri("CourseView", UriKind.Relative));
                    }
                    else if (!_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Any())
                    {
                        if (vmm != null) vmm.strRedirectViewURI = "UserView";
                        _regionManager.RequestNavigate("MainContentRegionName", new Uri("UserView", UriKind.Relative));
                    }
                }
            }

            // Also clears the cursor on paths that skip every branch, for example when a player
            // window is already open.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// In full screen, any return to the Normal state is turned back into Maximized; minimizing
        /// is left alone.
        /// </summary>
        private void win_StateChanged(object sender, EventArgs e)
        {
            if (sender is Window window &&
                window.WindowState == WindowState.Normal &&
                _containerProvider.Resolve<IQuatetroConfig>()
                    .getConfigValue("//training_module//display_resolution").ToUpper() == "FULL SCREEN")
                window.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Undoes win_Loaded: the session timeout is enabled again and the answering timer is
        /// disposed. The feedback view is closed when facilitator view is on and self-service is
        /// "no". Errors are logged so the Closed event does not throw.
        /// </summary>
        private void win_Closed(object sender, EventArgs e)
        {
            try
            {
                _tokenManager.SetIsTimeOutDisabledForCourseViewer(false);
                _containerProvider.Resolve<IPlayerViewModel>().DisposePlayerAnsweringTimer();

                if (_containerProvider.Resolve<IQuatetroConfig>()
                        .getConfigValue("//training_module//facilitator_view")
                        .Equals("Yes", StringComparison.InvariantCultureIgnoreCase) &&
                    _quatetroConfig.getConfigValue("//training_module//selfservice_mode")
                        .Equals("no", StringComparison.InvariantCultureIgnoreCase))
                    _containerProvider.Resolve<ICloseRealTimeFeedbackViewCommand>().Execute(null);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            _tokenManager.SetIsTimeOutDisabledForCourseViewer(true);
            // The real-time feedback view opens only when facilitator view is on, play mode is
            // clicker or debug is on, and self-service is "no"; all three comparisons ignore case.
            if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//facilitator_view")
                    .Equals("Yes", StringComparison.InvariantCultureIgnoreCase))
                if (_containerProvider.Resolve<IAppState>().PlayMode
                        .Equals("Clicker", StringComparison.InvariantCultureIgnoreCase) ||
                    _quatetroConfig.getConfigValue("//startup//debug").Equals("yes",
                        StringComparison.InvariantCultureIgnoreCase))
                    if (_quatetroConfig.getConfigValue("//training_module//selfservice_mode")
                            .Equals("no", StringComparison.InvariantCultureIgnoreCase))
                        _containerProvider.Resolve<IRealTimeFeedbackViewCommand>().Execute(null);

            Mouse.OverrideCursor = Cursors.Wait;
            // The main window is disabled and dimmed to 40% opacity while the player is open;
            // win_Closing restores both.
            Application.Current.MainWindow.IsEnabled = false;
            Application.Current.MainWindow.Opacity = Convert.ToDouble(0.4);
            // Null for a guided session; see KioskCourseCode.
            _containerProvider.Resolve<IPlayerViewModel>().LoadPlayer(KioskCourseCode);
            _containerProvider.Resolve<IPresentationViewModel>().PlayListReady = _msgFile.getMessage("Playing");


            // The view model gets the window reference only after LoadPlayer has run.
            _containerProvider.Resolve<IPlayerViewModel>().PlayerWindow = sender as Window;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Closing is cancelled with an info message unless the view model has set
        /// ClosingWindowInApp, so the player closes only from within the app. The main window is
        /// re-enabled only when closing goes ahead.
        /// </summary>
        private void win_Closing(object sender, CancelEventArgs e)
        {
            if (!_containerProvider.Resolve<IPlayerViewModel>().ClosingWindowInApp)
            {
                e.Cancel = true;
                _customLogger.LogMessageBox(PlayerStopPresentationButtonMessage, Category.Info, Priority.High);
                return;
            }

            _containerProvider.Resolve<IPlayerViewModel>().CanStartQuestionAnswer = false;
            Application.Current.MainWindow.IsEnabled = true;
            Application.Current.MainWindow.Opacity = Convert.ToDouble(1);
        }

        /// <summary>
        /// Keeps only ASCII digits, letters and underscore; for example "Ab-1 é_" gives "Ab1_", and
        /// an empty string gives an empty string. A null argument throws when the loop enumerates
        /// it.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            var sb = new StringBuilder();
            foreach (var c in str)
                if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c == '_')
                    sb.Append(c);

            return sb.ToString();
        }
    }
}
