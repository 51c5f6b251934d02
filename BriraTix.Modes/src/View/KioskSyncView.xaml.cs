/*
 * Shows a wait screen after a kiosk sign-in or sign-out, then runs the sync work from a one-second
 * DispatcherTimer on the UI thread. OnNavigatedTo records which case applies, fills the texts,
 * sets the wait cursor and starts the timer. While the automatic download window is in progress,
 * ticks return early. The first tick past that stops the timer, downloads the data this case still
 * needs, restores the cursor and navigates ShellRegion onward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Modes.View
{
    public partial class KioskSyncView : INavigationAware
    {
        private readonly DispatcherTimer _dispatcherTimer;
        private readonly IDownloadCourses _downloadCourses;
        private readonly IDownloadUsers _downloadUsers;
        private readonly IDownloadContentPlayer _downloadContentPlayer;
        private readonly IRegionManager _regionManager;
        private readonly ITrainingRecordUpload _trainingRecordUpload;
        private readonly IUploadUsers _uploadUsers;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _messages;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Set on every navigation to this view; it selects the tick's branch and the next view.
        /// </summary>
        private bool _isSignIn;
        /// <summary>
        /// Set by a tick that found the automatic download window busy. The completing tick reads
        /// it, then clears it.
        /// </summary>
        private bool _usingAutomaticDownloadRestData;

        public KioskSyncView(IContainerProvider containerProvider, IMessages messages, IUploadUsers uploadUsers, IDownloadUsers downloadUsers, IDownloadCourses downloadCourses, IDownloadContentPlayer downloadContentPlayer, ITrainingRecordUpload trainingRecordUpload, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            InitializeComponent();            
            _messages = messages;
            _uploadUsers = uploadUsers;
            _downloadUsers = downloadUsers;
            _downloadCourses = downloadCourses;
            _downloadContentPlayer = downloadContentPlayer;
            _trainingRecordUpload = trainingRecordUpload;
            _regionManager = regionManager;
            _containerProvider = containerProvider;
            // Each tick is raised on the dispatcher thread, so the sync calls below run on the UI
            // thread.
            _dispatcherTimer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 1)};
            _dispatcherTimer.Tick += DispatcherTimerOnTick;
            _eventAggregator = eventAggregator;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Only the exact string "true" takes the sign-in path; any other value is treated as
            // sign-out.
            _isSignIn = (string)navigationContext.Parameters["signin"] == "true";
            SyncTitle.Text = _isSignIn ? _messages.getMessage("LoadingPleaseWait") : _messages.getMessage("ThanksYouAreSignedOut");
            SyncUpdating.Text = _messages.getMessage("WereUpdatingActivityList");
            SyncTakeAMinute.Text = _messages.getMessage("ThisCouldTakeAMinute");
            Mouse.OverrideCursor = Cursors.Wait;
            _dispatcherTimer.Start();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance, so fields keep their values between
            // navigations.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }                

        private void DispatcherTimerOnTick(object sender, EventArgs eventArgs)
        {
            if (FeatureService.IsFeatureEnabled(FeatureService.Keys.AutomaticDownload))
            {
                if (_containerProvider.Resolve<IAutomaticCourseUpdates>().AutoDownloadWindowInProgress)
                {
                    // If the automatic downloader is in progress, wait for it and reuse its data; the same data is pulled
                    _usingAutomaticDownloadRestData = true;
                    // The timer is left running, so this check repeats every second until the
                    // window ends.
                    return;
                }
            }

            // Stopping the timer here makes this the last tick for the current navigation.
            _dispatcherTimer.Stop();

            // Example: if the first tick found the downloader busy, courses and users are not
            // fetched again here, but training records still upload on sign-out.
            if (!_usingAutomaticDownloadRestData)
            {
                _downloadCourses.GetCourses();
            }

            if (!_isSignIn)
            {
                if (!_usingAutomaticDownloadRestData)
                {
                    _uploadUsers.Upload();
                    _downloadUsers.GetUsers();
                }
                _trainingRecordUpload.UploadTRs();
            }
            else
            {
                // Sign-in publishes the refresh event before running the content player download
                // command.
                _eventAggregator.GetEvent<KioskModeSignInRefreshEvent>().Publish(true);
                _containerProvider.Resolve<IDownloadContentPlayerCommand>().Execute(null);
            }

            // Cleared so a later navigation does not inherit the skipped-download state.
            _usingAutomaticDownloadRestData = false;

            Mouse.OverrideCursor = Cursors.Arrow;

            // Sign-in leads to MyCoursesView; sign-out returns to the Kiosk view.
            if (_isSignIn)
                _regionManager.RequestNavigate("ShellRegion", new Uri("MyCoursesView", UriKind.Relative));
            else
                _regionManager.RequestNavigate("ShellRegion", new Uri("Kiosk", UriKind.Relative));
        }
    }
}
