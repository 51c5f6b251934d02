/*
 * Runs a self-rearming polling timer that downloads the courses selected in the shared
 * "CoursesToDownload" collection one at a time, publishes progress through Prism events and can
 * queue automatic update downloads inside a configured time window. Start arms a one-shot timer.
 * Each tick may run an automatic update check, reports progress while a download is in flight, and
 * otherwise calls CourseDownloadQueue, which picks the next course and passes it to
 * HttpClientDownloader. The downloader's Completed callback checks the MD5 hash, extracts or moves
 * the file, updates registrars, the repository and menu trees, then sets _isDownloadComplete so
 * the next tick can start the next course. All per-course state lives in flags on the IDbCourse
 * objects, which AddCourseToQueue, Stop and StopAllAutomaticCourseDownloads also change.
 * _isDownloadComplete is the handshake between the timer thread and the completion callback and is
 * read and written under _downloadCompleteSignalLockObject.
 */
using Prism.Events;
using Prism.Ioc;
using Alchemy.Player.Domain.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;

namespace BriraTix.Webservice.Services
{
    using BriraTix.Core.Events;
    using BriraTix.Core.Infrastructure;
    using BriraTix.Core.Model;
    using BriraTix.Webservice.Events;
    using Domain = Alchemy.Player.Domain;

    /// <summary>
    /// Base class for implementation of the download queue
    /// </summary>
    public class DownloadQueue : IDownloadQueue, IAutomaticCourseUpdates
    {
        #region Private Variables
        /// <summary>
        /// StatusImage values: DownloadStopImage while a course is queued or downloading,
        /// DownloadSuccessImage after a successful move, DownloadImage whenever a course is reset.
        /// </summary>
        private const string DownloadStopImage = "STOP";
        private const string DownloadSuccessImage = "COMPLETE";
        private const string DownloadImage = "DOWNLOAD";
        /// <summary>
        /// Compared against the lowercased AutomaticCourseUpdates setting; any value other than
        /// these three leaves the download window closed.
        /// </summary>
        private const string OFF = "off";
        private const string RANGE = "range";
        private const string ANYTIME = "anytime";
        /// <summary>
        /// Minimum gap between automatic checks; for example, a check at 01:00 allows the next one
        /// only after 07:00.
        /// </summary>
        public const double AUTOMATIC_COURSE_DOWNLOAD_HOURS = 6;
        /// <summary>
        /// Used in AutomaticDownloadWindowOpen together with _lastActivityTime, which the window
        /// class handlers refresh.
        /// </summary>
        public const double AUTOMATIC_COURSE_INACTIVITY_MINUTES = 30;
        /// <summary>
        /// Serves as the idle timer interval and as the idle threshold, in seconds, that lets the
        /// status bar be cleared after downloads stop.
        /// </summary>
        private const int _pollingRateInSeconds = 2;
        /// <summary>
        /// Set when an automatic check begins and cleared by HandleAutoDownloadComplete,
        /// AddAutomaticDownloadsToQueue, Stop and StopAllAutomaticCourseDownloads; while it is set,
        /// no further check can open.
        /// </summary>
        private bool _autoDownloadWindowInProgress;
        /// <summary>
        /// DateTime.MinValue (the default) means no check has run yet, which opens the window
        /// immediately; ResetAutomaticDownloadTimer restores that value.
        /// </summary>
        private DateTime _lastCheckedAutoDownloads;
        private readonly INetConnection _netConnection;
        private readonly ICustomLogger _customLogger;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMessages _msgFile;
        private readonly IQuatetroRegistry _sisReg;
        private readonly IUncompressAlchemyCourse _uncompressAlchemy;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Downloads land here first, are hashed here in Completed, and are then extracted or moved
        /// out.
        /// </summary>
        private readonly string _tempDir = Environment.GetEnvironmentVariable("TEMP") + "\\Alchemy";
        private readonly ISimpleSoap _ws;
        /// <summary>
        /// The course most recently handed to the downloader; the progress and completion callbacks
        /// and AddCourseToQueue all read it, and it is null until the first download starts.
        /// </summary>
        private IDbCourse _downloadingCourse;
        /// <summary>
        /// False only between CourseDownloadQueue starting a download and Completed finishing it;
        /// while false, timer ticks just report progress.
        /// </summary>
        private bool _isDownloadComplete;
        /// <summary>
        /// Cached result of the connectivity check, refreshed in Start and on every network address
        /// change.
        /// </summary>
        private bool _internetConnection;
        private DateTime _lastActivityTime;
        /// <summary>
        /// Guards _isDownloadComplete, which is written from the downloader's callback thread and
        /// read on the timer thread.
        /// </summary>
        private object _downloadCompleteSignalLockObject = new object();
        private ObservableCollection<IMenuCourseItem> _coursesEnrolledList;
        private ObservableCollection<IDbUser> _usersEnrolledList;
        private readonly HttpClientDownloader _downloader;
        /// <summary>
        /// Set at the end of Start so that repeated Start calls do not create a second timer loop.
        /// </summary>
        private bool _queueRunning;

        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadQueue(IContainerProvider containerProvider, 
                                IUncompressAlchemyCourse uncompressAlchemyCourse, 
                                IMessages msgFile, 
                                ICustomLogger customLogger, 
                                IQuatetroRegistry sisReg, 
                                IEventAggregator eventAggregator, 
                                INetConnection netConnection)
        {
            _containerProvider = containerProvider;
            _uncompressAlchemy = uncompressAlchemyCourse;
            _msgFile = msgFile;
            _customLogger = customLogger;
            _sisReg = sisReg;
            _netConnection = netConnection;
            // Starting as complete lets the first timer tick begin a download.
            _isDownloadComplete = true;
            _autoDownloadWindowInProgress = false;
            // These named instances are the collections the rest of the application binds to, so
            // this class changes shared state rather than a copy.
            _coursesEnrolledList = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
            _usersEnrolledList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
            _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
            _eventAggregator = eventAggregator;
            _downloader = new HttpClientDownloader();
            // Both handlers run on a thread other than the UI thread.
            _downloader.DownloadCompleted += Completed;
            _downloader.DownloadProgressChanged += ProgressChanged;
            // Keeps _internetConnection current without polling the network on every tick.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;

            //Listen for user interactions
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(OnUserActivity));
            // Class handlers fire for every Window instance, so any click, mouse entry or
            // movement, focus change or key press anywhere resets the activity time.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.MouseEnterEvent, new MouseEventHandler(OnUserActivity));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.MouseMoveEvent, new MouseEventHandler(OnUserActivity));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnUserActivity));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyDownEvent, new KeyEventHandler(OnUserActivity));

            // Automatic checks stay off until a caller sets this to true.
            ExecuteAutomaticCourseDownloads = false;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Builds the polling loop. With AutoReset false each tick restarts the timer itself, so
        /// ticks never overlap, and the interval set before the restart decides the pace of the
        /// next tick.
        /// </summary>
        public void Start()
        {
            // One timer loop serves the queue; later calls find it running.
            if (_queueRunning)
            {
                return;
            }

            // Counts the moment the queue starts as user activity.
            _lastActivityTime = DateTime.Now;
            var updateProgressTimer = new Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = TimeSpan.FromSeconds(_pollingRateInSeconds).TotalMilliseconds
            };
            // Captured by the closure, so it persists across ticks; it records the last tick at
            // which an in-flight download was reported with a connection.
            DateTime? lastDownloadActivityTime = null;
            _internetConnection = IsConnectedToInternet();
            updateProgressTimer.Elapsed += (s, e) =>
            {
                // Snapshot of the collection for this tick; flags changed later by other threads
                // are not reflected in this list.
                var queuedCourses = _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").ToList();
                // Both the feature switch and ExecuteAutomaticCourseDownloads must be on before
                // any automatic scheduling happens.
                if (FeatureService.IsFeatureEnabled(FeatureService.Keys.AutomaticDownload) && ExecuteAutomaticCourseDownloads)
                {   
                    if (!AutomaticCourseUpdates.ToLower().Equals(OFF))
                    {
                        // Any selected, undownloaded course, manual or automatic, blocks a new
                        // automatic check until the queue drains.
                        var scheduledAutomaticUpdates = queuedCourses.Where(p => p.FileSelectedToDownload && !p.FileDownloaded).ToList();
                        if (AutomaticDownloadWindowOpen() && !scheduledAutomaticUpdates.Any())
                        {
                            _customLogger.Log("QUATETRO tracker -- Beginning automatic check for course updates", Category.Info, Priority.Medium, GetType());
                            _lastCheckedAutoDownloads = DateTime.Now;
                            _autoDownloadWindowInProgress = true;

                            // When StartUpDownloadsExecuted is true, courses with updates are
                            // queued directly and the flag is cleared, so later windows take the
                            // command path, which fetches course and user data first.
                            if (StartUpDownloadsExecuted)
                            {
                                AddAutomaticDownloadsToQueue();
                                StartUpDownloadsExecuted = false;
                            }
                            else
                            {
                                // One-shot subscription; HandleAutoDownloadComplete unsubscribes
                                // itself when the command reports back.
                                _eventAggregator.GetEvent<AutomaticDownloadEvent>().Subscribe(HandleAutoDownloadComplete);

                                _containerProvider.Resolve<IAutomaticDownloadCoursesAndUsersCommand>().Execute(null);
                            }

                            // Logged right after the command is started; its result may arrive
                            // later through AutomaticDownloadEvent.
                            _customLogger.Log("QUATETRO tracker -- Finalizing automatic check for course updates", Category.Info, Priority.Medium, GetType());
                        }
                    }
                    //set download time to none
                    else if (ScheduledAutomaticUpdates.Any())
                    {
                        StopAllAutomaticCourseDownloads();
                    }
                }

                // The flag is copied under the lock so the rest of the tick works on a single
                // consistent value.
                var isComplete = false;
                lock (_downloadCompleteSignalLockObject)
                {
                    isComplete = _isDownloadComplete;
                }
                
                // While a download is in flight this tick only publishes status, then rechecks
                // after one second.
                if (!isComplete)
                {
                    if (_internetConnection)
                    {      
                        // Example: A downloaded, B downloading, C selected, all marked to continue
                        // and none excluded, gives filesDownloaded 1 and totalFilesSchedule 3,
                        // with B's progress as the fraction.
                        var filesDownloaded = queuedCourses.Count(p => p.FileDownloaded && !p.ExcludeFromUpdateStatusFileCounts 
                                                                        && p.ExistingFileDownloadContinue);

                        var totalFilesSchedule = queuedCourses.Count(p => p.ExistingFileDownloadContinue && (p.FileSelectedToDownload || p.FileDownloaded));
                        var downloadProgress = 0.0d;
                        // Only one course has FileIsDownloading set at a time, because
                        // CourseDownloadQueue starts a download only when the previous one has
                        // completed.
                        var currentFile = queuedCourses.FirstOrDefault(x => x.FileIsDownloading);
                        if (currentFile != null)
                        {
                            downloadProgress = currentFile.FileDownloadProgress;
                        }

                        _eventAggregator.GetEvent<CourseDownloadStatusEvent>().Publish(new CourseDownloadStatus(filesDownloaded, totalFilesSchedule, downloadProgress, true));

                        lastDownloadActivityTime = DateTime.Now;
                    }
                    else
                    {
                        // Without a connection, an all-zero status that is still marked active is
                        // published.
                        _eventAggregator.GetEvent<CourseDownloadStatusEvent>().Publish(new CourseDownloadStatus(0, 0, 0, true));
                    }

                    // Speeds up polling to one second so the progress bar updates smoothly during
                    // a download.
                    updateProgressTimer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
                    updateProgressTimer.Start();

                    return;
                }

                // The status bar is reset only when nothing is pending and either more than two
                // seconds passed since the last in-flight tick or some finished course has not
                // been counted out yet.
                var updateStatusBarDownloadQueueIsEmpty = !queuedCourses.Any(x => x.FileSelectedToDownload && !x.FileDownloaded);
                var updateStatusBarForIdleConnection = lastDownloadActivityTime != null && DateTime.Now.Subtract(lastDownloadActivityTime.Value).TotalSeconds > _pollingRateInSeconds;
                var updateStatusBarForDownloadQueueClear = queuedCourses.Any(x => x.FileDownloaded && !x.FileSelectedToDownload && !x.ExcludeFromUpdateStatusFileCounts);

                if ((updateStatusBarDownloadQueueIsEmpty && (updateStatusBarForIdleConnection || updateStatusBarForDownloadQueueClear)))
                {
                    var downloadStatus = new CourseDownloadStatus(0, 0, 0, false);
                    var downloadedNotPendingCourses = queuedCourses.Where(x => x.FileDownloaded && !x.ExcludeFromUpdateStatusFileCounts);
                    // Publishing the inactive status clears the display before the finished
                    // courses are excluded from later counts.
                    _eventAggregator.GetEvent<CourseDownloadStatusEvent>().Publish(downloadStatus);

                    foreach (var downloaded in downloadedNotPendingCourses)
                    {
                        // Excluding these keeps the next batch's counts from starting at old,
                        // finished courses.
                        downloaded.ExcludeFromUpdateStatusFileCounts = true;
                        downloaded.ExistingFileDownloadContinue = false;
                    }
                }

                // CourseDownloadQueue returns at once if nothing is selected, so calling it on
                // every idle tick is harmless.
                if (_internetConnection)
                {
                    CourseDownloadQueue();
                }
                else if (queuedCourses.Any(x=>x.FileSelectedToDownload && !x.FileDownloaded))
                {   
                    // Pending work with no connection keeps the status bar showing an active,
                    // zero-progress state.
                    _eventAggregator.GetEvent<CourseDownloadStatusEvent>().Publish(new CourseDownloadStatus(0, 0, 0, true));
                }

                // Resolved again because CourseDownloadQueue may have changed flags; with nothing
                // selected the loop falls back to the slower polling rate, otherwise it keeps the
                // current interval, which may be one second from an in-flight tick.
                if (!_containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(p => p.FileSelectedToDownload).Any())
                {
                    updateProgressTimer.Interval = TimeSpan.FromSeconds(_pollingRateInSeconds).TotalMilliseconds;
                    updateProgressTimer.Start();
                }
                else
                {
                    updateProgressTimer.Start();
                }
            };
            // First tick fires after the two-second interval set above.
            updateProgressTimer.Start();
            _queueRunning = true;
        }

        /// <summary>
        /// Withdraws only automatic courses that are still selected; manual selections and their
        /// progress are left untouched.
        /// </summary>
        public void StopAllAutomaticCourseDownloads()
        {
            _autoDownloadWindowInProgress = false;

            // ScheduledAutomaticUpdates builds a fresh list, so changing flags inside the loop
            // does not disturb the iteration.
            foreach(IDbCourse course in ScheduledAutomaticUpdates)
            {
                course.FileDownloadProgress = 0;
                course.ExistingFileDownloadContinue = false;
                course.FileSelectedToDownload = false;
                course.FileIsDownloading = false;
                course.FileDownloaded = false;
                course.StatusImage = DownloadImage;
            }

            // Marks the queue complete only if no course at all remains selected, so a manual
            // download that is still running keeps the timer in progress mode.
            if(!_containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(c => c.FileSelectedToDownload).ToList().Any())
            {
                lock (_downloadCompleteSignalLockObject)
                {
                    _isDownloadComplete = true;
                }
            }

            // cancel current course if it's an auto download
            if(_downloadingCourse != null &&
                _downloadingCourse.IsAutomaticDownload)
            {
                try //CancelDownload just sets the token, no execption should be thrown.
                {
                    // Cancellation ends in Completed with Cancelled set, which only logs; the
                    // flags were already reset above.
                    _downloader.CancelDownload();
                }
                catch { }
            }
        }

        /// <summary>
        /// Resets the inactivity timer
        /// </summary>
        private void OnUserActivity(object sender, EventArgs e)
        {
            // Fires for every registered window event, including frequent mouse moves.
            _lastActivityTime = DateTime.Now;
        }

        /// <summary>
        /// Evaluates whether the automatic download window is open
        /// </summary>
        /// <returns>Whether the window is open</returns>
        public bool AutomaticDownloadWindowOpen()
        {
            // Returns true only when a check may start now; in range mode it also withdraws queued
            // automatic courses once the current time is outside the window.
            var automaticDownloadWindowOpen = false;

            // True when either shared enrolment list has at least one entry.
            var coursesEnrolled = _coursesEnrolledList.Any() || _usersEnrolledList.Any();

            // True when fewer than AUTOMATIC_COURSE_INACTIVITY_MINUTES have passed since the last
            // recorded activity.
            var inactive = _lastActivityTime.AddMinutes(AUTOMATIC_COURSE_INACTIVITY_MINUTES) > DateTime.Now;

            // do not auto download during login in order not to interfere with start up course downloads
            if ((coursesEnrolled || inactive) && !StartUpDownloadsExecuted)
            {
                // Once StartUpDownloadsExecuted is true this guard no longer applies and the mode
                // checks below decide.
                return automaticDownloadWindowOpen;
            }
            
            if (AutomaticCourseUpdates.ToLower().Equals(ANYTIME))
            {
                // Example: never checked gives MinValue, so the window opens; checked at 10:00
                // means it opens again only after 16:00, and never while a check is in progress.
                automaticDownloadWindowOpen = !_autoDownloadWindowInProgress
                                                && (_lastCheckedAutoDownloads == DateTime.MinValue || Now > _lastCheckedAutoDownloads.AddHours(AUTOMATIC_COURSE_DOWNLOAD_HOURS));
            }
            else if (AutomaticCourseUpdates.ToLower().Equals(RANGE))
            {
                var startWindow = new DateTime();
                var endWindow = new DateTime();
                // A time-only string such as a start and end time is parsed onto today's date, so
                // the window is compared against today's clock.
                var startWindowParsed = DateTime.TryParse(AutomaticUpdatesStartTime, out startWindow);
                var endWindowParsed = DateTime.TryParse(AutomaticUpdatesEndTime, out endWindow);
                if (!startWindowParsed || !endWindowParsed)
                {
                    // Unparseable settings keep the window shut without withdrawing anything.
                    return false;
                }

                // Both bounds are exclusive; with 01:00 to 05:00, 03:00 is inside but exactly
                // 01:00 is not.
                var inScheduledDownloadWindow = Now > startWindow && Now < endWindow;
                if(!inScheduledDownloadWindow 
                    && ScheduledAutomaticUpdates.Any())
                {
                    // Leaving the range withdraws queued automatic courses and cancels an
                    // automatic download that is in flight.
                    StopAllAutomaticCourseDownloads();
                }

                // Range mode adds the in-window condition to the same in-progress and six-hour
                // rules used for "anytime".
                automaticDownloadWindowOpen = !_autoDownloadWindowInProgress 
                                                & inScheduledDownloadWindow 
                                                && (_lastCheckedAutoDownloads == DateTime.MinValue || Now > _lastCheckedAutoDownloads.AddHours(AUTOMATIC_COURSE_DOWNLOAD_HOURS)); 
            }
            
            return automaticDownloadWindowOpen;
        }

        public bool IsConnectedToInternet()
        {
            // Called from Start and from the network change handler; the result is cached in
            // _internetConnection.
            return _netConnection.CheckNetConnectivity();
        }

        /// <summary>
        /// Adds the courses to queue
        /// </summary>
        /// <param name="courses">The courses to add</param>
        public void AddMultipleToQueue(IEnumerable<IDbCourse> courses)
        {
            // Only marks courses as selected; the timer's next idle tick picks them up through
            // CourseDownloadQueue. ExistingFileDownloadContinue is not set here, so these courses
            // are left out of the progress counts unless something else sets it.
            foreach (var course in courses)
            {
                course.FileSelectedToDownload = true;
                course.FileDownloaded = false;
                course.FileDownloadProgress = 0;
                course.StatusImage = DownloadStopImage;
                // The request timestamp is set for each course but plays no part in this class's
                // ordering.
                course.FileRequestTimestamp = DateTime.Now;
            }

            PublishQueueChangedEvent();
        }

        /// <summary>
        /// Stops all course downloads and clears the queue
        /// </summary>
        public void Stop()
        {
            // Only courses that are pending and not yet downloaded are reset; finished courses
            // keep their completed state.
            foreach (var d in _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(p => p.FileSelectedToDownload && !p.FileDownloaded).ToList())
            {
                d.FileDownloadProgress = 0;
                d.FileSelectedToDownload = false;
                d.FileIsDownloading = false;
                d.FileDownloaded = false;
                d.StatusImage = DownloadImage;
            }
            try//CancelDownload just sets the token, no execption should be thrown.
            {
                // Cancellation leads to Completed with Cancelled set, which only logs and then
                // sets _isDownloadComplete again.
                _downloader.CancelDownload();
            }
            catch { }
            // Setting complete here lets the timer leave progress mode on its next tick even
            // before the cancelled download reports back.
            lock (_downloadCompleteSignalLockObject)
            {
                _isDownloadComplete = true;
                _autoDownloadWindowInProgress = false;
            }
            PublishQueueChangedEvent();
        }

        /// <summary>
        /// Applies the current state of the specified course to the download queue
        /// </summary>
        /// <param name="course">The applicable course</param>
        public void AddCourseToQueue(IDbCourse course)
        {
            // Downloaded courses are never requeued through this path.
            if (course.FileDownloaded)
            {   //check inside of the FileStubControl.CheckBox_Clicked too
                return;
            }
            // While busy the call acts as a toggle; _downloadingCourse is non-null here because it
            // is set before DownloadFileAsync.
            if (_downloader.IsBusy)
            {
                // Clicking the course that is downloading right now cancels it; course IDs are
                // compared case-insensitively.
                if (string.Equals(_downloadingCourse.CourseID, course.CourseID, StringComparison.InvariantCultureIgnoreCase))
                {
                    _downloader.CancelDownload();
                    _downloadingCourse.StatusImage = DownloadImage;
                    _downloadingCourse.FileIsDownloading = false;
                    _downloadingCourse.FileDownloaded = false;
                    _downloadingCourse.FileDownloadProgress = 0;
                }
                // A course that was already selected is deselected; otherwise it is selected and
                // every selected course is marked to continue so it counts in the progress totals.
                if (course.FileSelectedToDownload)
                {
                    course.FileSelectedToDownload = false;
                    course.StatusImage = DownloadImage;
                    course.ExistingFileDownloadContinue = false;
                }
                else
                {
                    course.FileSelectedToDownload = true;
                    course.FileRequestTimestamp = DateTime.Now;
                    course.StatusImage = DownloadStopImage;
                    foreach (var c in _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(p => p.FileSelectedToDownload).ToList())
                    {
                        c.ExistingFileDownloadContinue = true;
                    }
                }
            }
            else
            {
                // When idle the call always selects, with no toggle, and publishes a change so
                // listeners refresh; the download itself starts on the next timer tick.
                course.StatusImage = DownloadStopImage;
                course.FileSelectedToDownload = true;
                course.FileRequestTimestamp = DateTime.Now;
                foreach (var c in _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(p => p.FileSelectedToDownload).ToList())
                {
                    c.ExistingFileDownloadContinue = true;
                }
                //set to download, but actually start the download clock now.
                PublishQueueChangedEvent();
            }
        }

        /// <summary>
        /// Resets timer so the next course download will be done on a new cycle
        /// </summary>
        public void ResetAutomaticDownloadTimer()
        {
            // new DateTime() equals DateTime.MinValue, which AutomaticDownloadWindowOpen treats as
            // never checked, so the next window can open without waiting six hours.
            _lastCheckedAutoDownloads = new DateTime();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Publishes an event when the queue changes
        /// </summary>
        private void PublishQueueChangedEvent()
        {
            // The payload is a constant; subscribers only learn that something changed.
            _eventAggregator.GetEvent<DownloadQueueChangedEvent>().Publish(1);
        }

        /// <summary>
        /// Download all queued courses one at a time
        /// </summary>
        private void CourseDownloadQueue()
        {
            // OrderBy on a bool puts false first, so manual downloads go before automatic ones,
            // then courses are ordered by ParentName and LocaleName.
            var currentDownloads = _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload") //Sorting order is important
                .Where(p => p.FileSelectedToDownload)
                .ToList()
                .OrderBy(o => o.IsAutomaticDownload)
                .ThenBy(o => o.ParentName)
                .ThenBy(o => o.LocaleName);

            //do nothing if we don't have any downloads
            if (!currentDownloads.Any())
            {
                return;
            }

            // Only the first course starts; the rest wait for later ticks after Completed sets the
            // flag again.
            _downloadingCourse = currentDownloads.First();
            _downloadingCourse.FileDownloadProgress = 0;
            _downloadingCourse.FileIsDownloading = true;
            _downloadingCourse.FileDownloaded = false;
            lock (_downloadCompleteSignalLockObject)
            {
                // From here until Completed runs, timer ticks only publish progress.
                _isDownloadComplete = false;
            }

            var downloadType = "Attempting to download";
            if (_downloadingCourse.IsAutomaticDownload)
            {
                downloadType = "Attempting to automatically download";
            }
            _customLogger.Log($"QUATETRO tracker -- {downloadType} {_downloadingCourse.Name} ({_downloadingCourse.CourseID})",
                Category.Info, Priority.High);

            PublishQueueChangedEvent();

            // Returns once the asynchronous download has been started; completion arrives through
            // the Completed handler.
            DownloadFromSite(_downloadingCourse);
        }

        private void HandleAutoDownloadComplete(bool success)
        {
            // Unsubscribing first keeps this handler to one call for each subscription made in the
            // timer tick.
            _eventAggregator.GetEvent<AutomaticDownloadEvent>().Unsubscribe(HandleAutoDownloadComplete);

            if(success)
            {
                // On failure nothing is queued, and the next window waits six hours from
                // _lastCheckedAutoDownloads.
                AddAutomaticDownloadsToQueue();
            }

            _autoDownloadWindowInProgress = false;
        }

        public void AddAutomaticDownloadsToQueue()
        {
            _autoDownloadWindowInProgress = false;

            // Each course whose IsDownloadedWithUpdateAvailable is true is flagged automatic and
            // sent through AddCourseToQueue, so that method's busy-toggle and already-downloaded
            // rules apply.
            foreach(IDbCourse course in _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(c => c.IsDownloadedWithUpdateAvailable))
            {
                course.IsAutomaticDownload = true;
                AddCourseToQueue(course);
            }
        }

        /// <summary>
        /// Handles the NetworkAddressChanged event and sets the internal _internetConnection
        /// varialble indicating whether the system is connected to the internet
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            // Runs on a thread-pool thread; the next timer tick reads the new value.
            _internetConnection = IsConnectedToInternet();
        }

        /// <summary>
        /// Scales progress based on what has been downloaded
        /// </summary>
        private void ProgressChanged(object sender, DownloadProgressChangedEvent e)
        {
            //keep in mind that this method is being called on a different thread.
            if (_downloadingCourse.FileIsDownloading)
            {
                // Capped at 90 so the last part covers hashing and moving; a successful move sets
                // 100. Example: a reported 95 becomes 90.
                _downloadingCourse.FileDownloadProgress = e.ProgressPercentage >= 90 ? 90 : e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Reset counters when complete
        /// </summary>
        private void Completed(object sender, DownloadCompletedEvent e)
        {
            //keep in mind that this method is being called on a different thread.
            //make sure that all UI interactions are somehow dispatched as required.
            try
            {
                if (e.Cancelled)
                {
                    // A cancelled download only logs; whoever cancelled has already reset the
                    // course flags.
                    _customLogger.Log("QUATETRO tracker -- Course Download Canceled by User.  Filename: " + _downloadingCourse.FileName + " Path: " + _sisReg.ClientMediaLocation, Category.User, Priority.Medium);
                }
                else if (InvalidFileLength(_sisReg.ClientMediaLocation, _downloadingCourse.FileName))
                {
                    _downloadingCourse.FileDownloadProgress = 0;
                    _downloadingCourse.FileSelectedToDownload = false;
                    _downloadingCourse.FileIsDownloading = false;
                    _downloadingCourse.FileDownloaded = false;
                    _downloadingCourse.StatusImage = DownloadImage;
                    _downloadingCourse.ExistingFileDownloadContinue = false;
                    _customLogger.Log("QUATETRO tracker -- Invalid File Length Found For Course.  Filename: " + _downloadingCourse.FileName + " Path: " + _sisReg.ClientMediaLocation, Category.User, Priority.Medium);
                }
                else
                {
                    //recompute hash
                    var algorithm = _containerProvider.Resolve<IAlgorithms>();
                    // Hashes the file in the temp folder, the same path DownloadFromSite wrote to.
                    var tmpCourseHash = algorithm.getMd5FileHash(Path.Combine(_tempDir, _downloadingCourse.FileName));

                    // Hashes are compared case-insensitively, so upper- and lowercase hex digests
                    // both match.
                    if (string.Equals(_downloadingCourse.FileHash, tmpCourseHash, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _downloadingCourse.FileSelectedToDownload = false;
                        _downloadingCourse.FileIsDownloading = false;
                        _downloadingCourse.FileDownloaded = true;

                        // Both type checks also require a non-null Version; any course that fails
                        // the isTypeAlchemy check, even one of that type without a version, takes
                        // the else branch.
                        var isTypeAlchemy = _downloadingCourse.Type.Equals("alchemy", StringComparison.InvariantCultureIgnoreCase) && _downloadingCourse.Version != null;
                        var isTypeScb = _downloadingCourse.Type.Equals("scb", StringComparison.InvariantCultureIgnoreCase) && _downloadingCourse.Version != null;
                        //Decide Where The Course Gets Moved Based Upon Type
                        var isMoveSuccessful = false;
                        // forRegistrar is the key passed to the menu tree rebuild and may be
                        // trimmed below.
                        var forRegistrar = _downloadingCourse.CourseID;
                        // courseType goes to the repository: 0 for the extract branch, 1 for the
                        // client media branch.
                        var courseType = 0;
                        if(isTypeAlchemy)
                        {
                            if (MoveToModules(_downloadingCourse))
                            {
                                var alchemyCourseRegistrar = _containerProvider.Resolve<IAlchemyCourseRegistrar>();
                                alchemyCourseRegistrar.UpdateCourseRegistrations(new[] { _downloadingCourse.CourseID });

                                // If the sixth character from the end is a dash, the last six
                                // characters are dropped; for example "ABC123-en-US" becomes
                                // "ABC123".
                                if (forRegistrar.Length > 6 && forRegistrar.Substring(forRegistrar.Length - 6, 1).Equals("-"))
                                {
                                    forRegistrar = forRegistrar.Substring(0, forRegistrar.Length - 6);
                                }
                                isMoveSuccessful = true;
                            }
                        }
                        else
                        {
                            courseType = 1;
                            if (MoveToClientMedia(_downloadingCourse))
                            {
                                if (isTypeScb)
                                {
                                    // Keeps the part before the first colon; for example "X:Y"
                                    // becomes "X", and an ID without a colon is kept whole.
                                    forRegistrar = forRegistrar.Split(':')[0];
                                    var playbookCourseRegistrar = _containerProvider.Resolve<IPlaybookCourseRegistrar>();
                                    playbookCourseRegistrar.UpdateCourseRegistrations(new[] { _downloadingCourse.CourseID });
                                }
                                else
                                {
                                    var legacyCourseRegistrar = _containerProvider.Resolve<ICreatorCourseRegistrar>();
                                    legacyCourseRegistrar.UpdateCourseRegistrations(new[] { _downloadingCourse.CourseID });
                                }
                                isMoveSuccessful = true;
                            }
                        }

                        if (isMoveSuccessful)
                        {
                            //Update Database
                            var dbCourseRepository = _containerProvider.Resolve<ICourseRepository>();
                            // The repository is updated only after the file is in place, so a
                            // failed move leaves the database record unchanged.
                            dbCourseRepository.HandleNewCourseDownloaded(_downloadingCourse.CourseID, _downloadingCourse.FileName, courseType, _downloadingCourse.Type);
                            var courses = new List<IMenuCourseItem>();
                            var libraryMenu = _containerProvider.Resolve<ILibraryMenu>();
                            // Fills a fresh list, which is used to rebuild the menu trees for the
                            // registrar key.
                            libraryMenu.LoadCourses(courses);
                            var menuTreeBuilding = _containerProvider.Resolve<IMenuTreeBuilding>("TreeBuilding");
                            menuTreeBuilding.AddReloadCourseMenuTrees(courses, forRegistrar);
                            _downloadingCourse.FileSelectedToDownload = false;
                            // Progress reaches 100 only here, after the 90 cap applied during the
                            // download.
                            _downloadingCourse.FileDownloadProgress = 100;
                            _downloadingCourse.StatusImage = DownloadSuccessImage;
                            _customLogger.Log($"QUATETRO tracker -- File move successful for {_downloadingCourse.Name} ({_downloadingCourse.CourseID})",
                                Category.Info, Priority.High);
                        }
                        else
                        {
                            // After a failed move the course is unselected and shown as
                            // downloadable again, and the temp file is left where it is.
                            _downloadingCourse.FileSelectedToDownload = false;
                            _downloadingCourse.FileDownloaded = false;
                            _downloadingCourse.FileDownloadProgress = 0;
                            _downloadingCourse.StatusImage = DownloadImage;
                            _customLogger.Log($"QUATETRO tracker -- File move unsuccessful for {_downloadingCourse.Name} ({_downloadingCourse.CourseID})",
                                Category.Exception, Priority.High);
                        }
                    }
                    else
                    {
                        // Reached on a hash mismatch, which also covers a failed download; e.Error
                        // is only used to enrich the log.
                        _downloadingCourse.FileDownloadProgress = 0;
                        _downloadingCourse.FileSelectedToDownload = false;
                        _downloadingCourse.FileIsDownloading = false;
                        _downloadingCourse.FileDownloaded = false;
                        _downloadingCourse.StatusImage = DownloadImage;
                        _downloadingCourse.ExistingFileDownloadContinue = false;
                        var exceptionMessage = string.Empty;
                        var message = string.Empty;
                        if (e.Error != null)
                        {
                            message = e.Error.Message;
                            if (e.Error.InnerException != null)
                            {
                                exceptionMessage = e.Error.InnerException.ToString();
                            }
                        }

                        _customLogger.Log("QUATETRO tracker -- Download File Error (else) - Exception: " + exceptionMessage + " Message: " + message, Category.User, Priority.Medium);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from extraction, registrars or the repository is logged rather
                // than passed back to the downloader's thread.
                _customLogger.LogExceptionMessage(ex);
            }
            finally
            {
                // Runs even when an exception occurred, so listeners always refresh.
                PublishQueueChangedEvent();
            }
            // Set after the finally block so the timer starts the next course only after this one
            // has been fully handled.
            lock (_downloadCompleteSignalLockObject)
            {
                _isDownloadComplete = true;
            }
        }

        /// <summary>
        /// Downloads the file from the remote site
        /// </summary>
        /// <param name="currentCourse">The course to download</param>
        private void DownloadFromSite(IDbCourse currentCourse)
        {
            // The temp folder is created on demand before each download.
            if (!Directory.Exists(_tempDir))
            {
                Directory.CreateDirectory(_tempDir);
            }
            // Proxy settings are applied before each download, so changes in the web service
            // settings take effect on the next course.
            SetProxy();
            // Returns at once; progress and completion arrive through the handlers attached in the
            // constructor.
            _downloader.DownloadFileAsync(new Uri(currentCourse.Url), Path.Combine(_tempDir, currentCourse.FileName));
        }

        /// <summary>
        /// Moves the specified course to the media folder
        /// </summary>
        /// <param name="currentCourse">The course to move</param>
        /// <returns></returns>
        private bool MoveToClientMedia(IDbCourse currentCourse)
        {
            // The file keeps its name; only the folder changes from the temp folder to the client
            // media folder.
            var sourceFile = Path.Combine(_tempDir, currentCourse.FileName);
            var destinationFile = Path.Combine(_sisReg.ClientMediaLocation, currentCourse.FileName);
            try
            {
                var repository = _containerProvider.Resolve<ICourseRepository>();
                // The repository record lets the previous copy be removed when it was stored under
                // a different file name.
                var existingCourse = repository.GetDownloadedCourses().FirstOrDefault(c => c.CourseID.Equals(_downloadingCourse.CourseID));

                // Either the file at the same name or the previously recorded file is deleted,
                // never both, and then the new file is moved in.
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
                else if (existingCourse != null)
                {
                    var existingPath = Path.Combine(_sisReg.ClientMediaLocation, existingCourse.CourseFiles.Name);
                    if (File.Exists(existingPath))
                    {
                        File.Delete(existingPath);
                    }
                }

                File.Move(sourceFile, destinationFile);

                // Checks that the file now exists at the destination; if not, it throws into the
                // catch below so the caller sees false.
                if (!File.Exists(destinationFile))
                {
                    throw new IOException($"File move failed: {sourceFile} to {destinationFile}");
                }

                // Access is granted only after the file is in place.
                FileUtils.GrantAccessToFile(_containerProvider, destinationFile);
                
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is logged and returned as false, which Completed treats as an
                // unsuccessful move.
                _customLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Moves the specified course to Modules
        /// </summary>
        /// <param name="currentCourse">The course to move</param>
        /// <returns></returns>
        private bool MoveToModules(IDbCourse currentCourse)
        {
            try
            {
                // The extractor's own result decides success; exceptions become false so Completed
                // resets the course.
                return _uncompressAlchemy.ExtractAlchemyCourse(currentCourse);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Sets the proxy settings for HTTP Requests
        /// </summary>
        private void SetProxy()
        {
            // With no proxy configured this method makes no changes.
            if (string.IsNullOrEmpty(_ws.Proxy))
            {
                return;
            }

            var proxy = new WebProxy();
            // The address is built as the proxy host, a colon and the port after an http scheme.
            var url = "http://" + _ws.Proxy + ":" + _ws.ProxyPort;
            try
            {
                var proxyURL = new Uri(url);
                proxy.Address = proxyURL;
                proxy.Credentials = new NetworkCredential(_ws.ProxyUserID, _ws.ProxyPassword);
                _downloader.Proxy = proxy;
            }
            catch (Exception ex)
            {
                // A malformed proxy address is logged and the download goes ahead anyway.
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Shows a message box warning of the invalid file length
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private bool InvalidFileLength(string folderPath, string fileName)
        {
            // The path is accepted only when the folder is shorter than 248 characters and folder
            // plus file name is shorter than 260; for example a 200-character folder and a
            // 70-character name fail.
            if (folderPath.Length < 248 && folderPath.Length + fileName.Length < 260)
            {
                return false;
            }

            var msg = _containerProvider.Resolve<IEventAggregator>().GetEvent<MessageEvent>();
            var messageBox = new Message { CreatedDateTime = DateTime.Now, InformationalMessage = _msgFile.getMessage("CompanySpecificFileLengthErrorMessage"), MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Error };
            // The message is published through the event aggregator, and true tells Completed to
            // reset the course.
            msg.Publish(messageBox);
            return true;
        }

        /// <summary>
        /// AutomaticDownloadWindowOpen compares against this instead of DateTime.Now; it is virtual
        /// so a subclass can supply the time.
        /// </summary>
        public virtual DateTime Now { get {return DateTime.Now; } }

        /// <summary>
        /// Resolved from the settings view model on every read, so edits apply on the next timer
        /// tick.
        /// </summary>
        public virtual string AutomaticUpdatesStartTime
        {
            get
            {
                return _containerProvider.Resolve<ICourseDownloadSettingsViewModel>().SelectedAutomaticUpdatesStartTime;
            }
        }

        public virtual string AutomaticUpdatesEndTime
        {
            get
            {
                return _containerProvider.Resolve<ICourseDownloadSettingsViewModel>().SelectedAutomaticUpdatesEndTime;
            }
        }

        /// <summary>
        /// Compared after ToLower against OFF, RANGE and ANYTIME.
        /// </summary>
        public virtual string AutomaticCourseUpdates
        {
            get
            {
                return _containerProvider.Resolve<ICourseDownloadSettingsViewModel>().RawSelectedAutomaticCourseUpdates;
            }
        }

        /// <summary>
        /// Selected courses flagged as automatic, as a new list on every read.
        /// </summary>
        public List<IDbCourse> ScheduledAutomaticUpdates
        {
            get
            {
                return _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").Where(c => c.FileSelectedToDownload && c.IsAutomaticDownload).ToList();
            }
        }

        /// <summary>
        /// Checked on each tick together with the feature switch before any automatic scheduling.
        /// </summary>
        public virtual bool ExecuteAutomaticCourseDownloads { get; set; }

        public bool AutoDownloadWindowInProgress
        {
            get
            {
                return _autoDownloadWindowInProgress;
            }
        }

        /// <summary>
        /// Switches the timer between queuing update courses directly and running the download
        /// command, and lets AutomaticDownloadWindowOpen skip its login guard.
        /// </summary>
        public bool StartUpDownloadsExecuted { get; set; }

        public bool QueueRunning
        {
            get { return _queueRunning; }
        }
        #endregion
    }
}
