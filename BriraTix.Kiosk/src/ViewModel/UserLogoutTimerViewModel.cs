using System;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Input;
using Prism.Ioc;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Principal;
using Prism.Commands;
using Prism.Events;
using BriraTix.Kiosk.CompositeEvents;
using Prism.Regions;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Kiosk.ViewModel
{
    public class UserLogoutTimerViewModel : ObservableObject, IUserLogoutTimerViewModel, IRegionMemberLifetime
    {
        #region Variables
        readonly ICustomLogger _customLogger;
        readonly IMessages _quatetroMsg;
        readonly IContainerProvider _containerProvider;
        readonly int _warningTime;
        DispatcherTimer _timeOutTimer;
        string _timerCountDownText;
        int _totalTime;
        #endregion Variables

        #region Ctor
        public UserLogoutTimerViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _quatetroMsg = _containerProvider.Resolve<IMessages>();

            // Read once here; the warning length is fixed for the life of this singleton. Unlike
            // UserLogoutTimer, an unparsable value is not caught here.
            _warningTime = Convert.ToInt16(_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//selfservice_automatic_logout_warning"));
        }
        #endregion Ctor

        public bool AutoLoggedOffUser { get; set; }

        public string SubtitleText
        {
            // Placeholder {0} in the message receives two line breaks and {1} the seconds left, so
            // the countdown sits on its own line below the warning.
            get { return string.Format(_quatetroMsg.getMessage("KioskAutomaticLogoutWarning"), "\n\n", _timerCountDownText); }
        }

        public event EventHandler CloseWarningViewEvent;

        public string TimerCountDownText
        {
            get { return _timerCountDownText; }
            // SubtitleText is derived from this value, so both names are raised to refresh both
            // bindings.
            set { _timerCountDownText = value;
                RaisePropertyChanged("TimerCountDownText");
                RaisePropertyChanged("SubtitleText");
            }
        }

        public ICommand StayLoggedInCommand
        {
            // A new DelegateCommand is built on every read of the property.
            get { return new DelegateCommand(new Action(KeepMeLoggedIn)); }
        }

        /// <summary>
        /// This will create a circumstance where the timer will continue on till it reaches the set time out
        /// at that point the user will be logged out
        /// </summary>
        public void StartWarningTimer()
        {
            // Shows the full warning length before the first tick, which comes one second later.
            TimerCountDownText = _warningTime.ToString(CultureInfo.InvariantCulture);
            // A new timer is made on each start; StopWarningTimer only stops and unhooks the most
            // recent one.
            _timeOutTimer = new DispatcherTimer();
            _timeOutTimer.Tick += dispatcherTimer_Tick;
            _timeOutTimer.Interval = new TimeSpan(0, 0, 1);
            _timeOutTimer.Start();
        }

        /// <summary>
        /// This will stop the warning timer. This is usually done when something has kept the machine alive
        /// </summary>
        public void StopWarningTimer()
        {
            _timeOutTimer.Stop();
            _timeOutTimer.Tick -= dispatcherTimer_Tick;
            _timeOutTimer.IsEnabled = false;
            // Reset so the next StartWarningTimer counts down from the full warning length again.
            _totalTime = 0;
        }

        public void CloseWarningView()
        {
            var handler = CloseWarningViewEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region Commands
        /// <summary>
        /// Will close the warning view if there is still time left. This will then reset the timer in the 
        /// User Log out Timer in the Kiosk module.
        /// </summary>
        public void KeepMeLoggedIn()
        {
            try
            {
                // Closing the window triggers its Closing handler in UserLogoutTimer, which
                // restarts the idle timer unless the user was auto-logged off.
                CloseWarningView();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
        #endregion Commands

        /// <summary>
        /// This is the logic for the timer. it start with the warning time from the quatetro config.
        /// It will go down by one second. From the warning time. When it hits 0 it will stop the course
        /// and log the user out
        /// </summary>
        /// <param name="sender"> Dispatcher Timer</param>
        /// <param name="e">Event Args</param>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // With a warning of 10, ticks 1 to 9 show 9 down to 1, and tick 10 logs out, about 10
            // seconds after the start.
            _totalTime++;
            if (_totalTime < _warningTime)
            {
                TimerCountDownText = (_warningTime - _totalTime).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Set before the window is closed so the Closing handler can tell a timeout apart
                // from "Stay logged in".
                _containerProvider.Resolve<IAppState>().AutoLoggedOffUser = true;
                CloseWarningView();
                // Stopped before the logout steps so no further tick can repeat them.
                StopWarningTimer();

                var playerViewModel = _containerProvider.Resolve<IPlayerViewModel>();

                // Stopping course
                playerViewModel.StopCourse();
                // if player window is opened, close it
                if (Application.Current.Windows.Count > 1)
                {
                    // Only a window named "TrainingWindow" counts as the player; other extra
                    // windows are left alone.
                    if (Application.Current.Windows.Cast<Window>().Any(win => win.Name == "TrainingWindow"))
                    {
                        _customLogger.Log("Closing player window",Category.Info,Priority.Medium);
                        _containerProvider.Resolve<ICourseExitReturnMainCommand>().Execute(null);
                    }
                }

                // logout user
                _containerProvider.Resolve<IMyCoursesViewModel>().ClearAndLogout();
            }
        }

        #region RegionMemberLifetime interface
        /// <summary>
        /// Gets a bool value that indicates if the View should be kept alive after deactivation.
        /// </summary>
        public bool KeepAlive { get; set; }
        #endregion
    }
}
