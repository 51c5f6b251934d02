/*
 * Logs an idle kiosk user out. StartLogoutTimer checks idle time every 30 seconds and, once the
 * timeout minus the warning has passed, stops checking and shows a modal countdown driven by the
 * shared IUserLogoutTimerViewModel. That view model either closes the window on a stay-logged-in
 * request, which restarts checking, or sets IAppState.AutoLoggedOffUser and logs out.
 * LastCourseTimer is a separate 15-second check that logs out without a warning.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Prism.Ioc;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using System.Windows.Input;
using System.ComponentModel;

namespace BriraTix.Kiosk.Model
{
    public class UserLogoutTimer : IUserLogoutTimer
    {
        readonly Int16 _automaticLogoutTime;
        readonly ICustomLogger _customLogger;
        readonly IMessages _quatetroMsg;
        readonly IContainerProvider _containerProvider;
        readonly IUserLogoutTimerViewModel _userLogoutTimerViewModel;
        readonly Int16 _warningTime;
        DispatcherTimer _dispatcherTimer;
        int _lastCourseTimeOutLengthSeconds;
        DispatcherTimer _lastTimer;
        int _timeOutLengthMinutes;
        int _timeOutLengthSeconds;

        public UserLogoutTimer(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _userLogoutTimerViewModel = _containerProvider.Resolve<IUserLogoutTimerViewModel>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            var quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();

            _quatetroMsg = _containerProvider.Resolve<IMessages>();

            // Both settings are read as Int16; a missing, unparsable or negative value becomes 0.
            if (!Int16.TryParse(quatetroConfig.getConfigValue("//training_module//selfservice_automatic_logout_timeout"), out _automaticLogoutTime) ||
                _automaticLogoutTime < 0)
            {
                _automaticLogoutTime = 0;
            }

            // Warning length in seconds, subtracted from the timeout here and counted down by the
            // view model.
            if (!Int16.TryParse(quatetroConfig.getConfigValue("//training_module//selfservice_automatic_logout_warning"), out _warningTime) ||
                _warningTime < 0)
            {
                _warningTime = 0;
            }
        }

        /// <summary>
        /// This starts the Logout Timer.
        /// It starts a timer that fires every 30 seconds
        /// This timer check to see if system is idol longer then the automatic logout - warning time
        /// if so it stops the logout timer and, 
        /// creates a dispatcher that calls the CreateAndShowWarningView methed.
        /// Then it starts the Warning Timer.
        /// </summary>
        public void StartLogoutTimer()
        {
            _timeOutLengthMinutes = GetTimeOutLength();
            // For a 5-minute timeout and a 30-second warning, 5 * 60 - 30 = 270 idle seconds
            // before the warning; because checks run every 30 seconds, it can appear up to 30
            // seconds later.
            _timeOutLengthSeconds = (_timeOutLengthMinutes * 60) - _warningTime; // The length in seconds before the warning
            _customLogger.Log($"QUATETRO tracker -- Timeout in mins: {_timeOutLengthMinutes} secs: {_timeOutLengthSeconds}", Category.Debug, Priority.Low);

            // A timeout of 0 starts no check at all.
            if (_timeOutLengthMinutes > 0)
            {
                _dispatcherTimer = new DispatcherTimer();
                _dispatcherTimer.Tick += dispatcherTimer_Tick;
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 30);
                _dispatcherTimer.Start();
            }
            // Clearing the flag lets the next warning Closing be read as a user choice rather than
            // an automatic logout.
            _containerProvider.Resolve<IAppState>().AutoLoggedOffUser = false;
        }

        public void LastCourseTimer(int seconds)
        {
            // A threshold in seconds; with a check every 15 seconds, logout can come up to 15
            // seconds after it is reached.
            _lastCourseTimeOutLengthSeconds = seconds;
            _customLogger.Log($"QUATETRO tracker -- Timeout in mins: {_timeOutLengthMinutes} secs: {_timeOutLengthSeconds}", Category.Debug, Priority.Low);

            _lastTimer = new DispatcherTimer();
            _lastTimer.Tick += lastTimer_Tick;
            _lastTimer.Interval = new TimeSpan(0, 0, 15);
            _lastTimer.Start();
            _containerProvider.Resolve<IAppState>().AutoLoggedOffUser = false;
        }

        public void StopLogoutTimer()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Tick -= dispatcherTimer_Tick;
                _dispatcherTimer.Stop();
            }

            if (_lastTimer != null)
            {
                _lastTimer.Tick -= lastTimer_Tick;
                _lastTimer.Stop();
            }
        }

        #region Timers
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var i = WindowHelper.GetIdleTime();
            if (i >= _timeOutLengthSeconds)
            {
                // Stopping first keeps later ticks from opening a second warning while this one is
                // shown.
                StopLogoutTimer();
                // The window is queued so that its blocking ShowDialog runs after this tick
                // returns; the countdown starts at once, before the window appears.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(CreateAndShowWarningView));
                _userLogoutTimerViewModel.StartWarningTimer();
            }
        }

        void lastTimer_Tick(object sender, EventArgs e)
        {
            var i = WindowHelper.GetIdleTime();
            if (i >= _lastCourseTimeOutLengthSeconds)
            {
                StopLogoutTimer();

                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    var myCoursesViewModel = _containerProvider.Resolve<IMyCoursesViewModel>();
                    myCoursesViewModel.ClearAndLogout();
                }));
            }
        }
        #endregion Timers

        void CreateAndShowWarningView()
        {
            // The module registers this view model as a singleton, so this is the same instance
            // whose countdown was just started.
            var userLogoutTimerViewModel = _containerProvider.Resolve<IUserLogoutTimerViewModel>();

            var warningWindow = new Window
            {
                Content = new View.TimeOutView(userLogoutTimerViewModel),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Title = _quatetroMsg.getMessage("AutomaticLogoutWarning"),
                Topmost = true,
                Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/BriraTix.Shell;component/Images/Icons-48/P7_warning-message-48.png", UriKind.RelativeOrAbsolute)),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive)
            };

            // Clears any cursor override so the normal pointer shows over the dialog.
            Mouse.OverrideCursor = null;
            warningWindow.Closed += warningView_Closed;
            warningWindow.Closing += warningWindow_Closing;

            // The handler removes itself so the singleton view model's later close requests no
            // longer reach this window.
            EventHandler handler = null;
            handler = (c, e) =>
            {
                userLogoutTimerViewModel.CloseWarningViewEvent -= handler;
                warningWindow.Close();
            };
            userLogoutTimerViewModel.CloseWarningViewEvent += handler;

            warningWindow.ShowDialog();
        }

        void warningWindow_Closing(object sender, CancelEventArgs e)
        {
            // On timeout the view model sets AutoLoggedOffUser before raising its close event, so
            // a false flag means the window closed some other way; the countdown is stopped and
            // idle checking restarts.
            if (!_containerProvider.Resolve<IAppState>().AutoLoggedOffUser)
            {
                //user clicked "Stay logged in"
                _containerProvider.Resolve<IUserLogoutTimerViewModel>().StopWarningTimer();
                StartLogoutTimer();
            }
        }

        void warningView_Closed(object sender, EventArgs e)
        {
            try
            {
                _customLogger.Log("QUATETRO tracker -- Closing warning view.", Category.Debug, Priority.Low);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the configured minutes unchanged, where 0 turns the check off.
        /// </summary>
        int GetTimeOutLength()
        {
            //Returned in minutes
            return _automaticLogoutTime;
        }
    }
}
