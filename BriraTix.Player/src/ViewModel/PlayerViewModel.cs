/*
 * Runs a training session in the player window. LoadPlayer copies the enrolled learners into
 * UserEnrolledList, builds CoursePlaylistList through ICoursePlayback and starts the first entry;
 * LoadAndPlayCourse resets the per-course state, loads the player page and the course into the web
 * view according to the course type, registers the active learners and starts the course. From
 * then on the page's events, subscribed once, drive the work: preparing questions and games,
 * opening answer periods on the remotes, a 100 ms timer handing remote presses from the serial
 * queue to the page, grading with an optional bar chart, and on completion a training record,
 * unloading and the pause screen. CoursePlaylistIndex is the shared cursor, and CurrentCourse
 * turns null past the end, which is how the pause screen knows the playlist is finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.WebView;
using Alchemy.WebView.Infrastructure;
using Alchemy.WebView.Models;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using ListCollectionView = System.Windows.Data.ListCollectionView;
using Screen = System.Windows.Forms.Screen;

namespace BriraTix.Player.ViewModel
{
    /// <summary>
    /// Drives a training session: builds the playlist from the enrolled courses, loads each course in
    /// the web view, follows the page's state events, hands the remotes' answers to the page, writes a
    /// training record when a course ends and moves on through the playlist.
    /// </summary>
    public class PlayerViewModel : ObservableObject, IPlayerViewModel
    {
        private const string Attendance = "ATTENDANCECOURSE";

        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly IRegionManager _regionManager;
        private readonly ISerialClass _serialClass;
        private readonly IMessages _messages;
        private readonly IWebViewControlService _webViewControlService;
        private readonly IConnectionModel _connectionModel;
        private readonly ICustomLogger _customLogger;
        private readonly ICoursePlayback _coursePlayback;
        private readonly ICourseData _courseData;
        private readonly ICourseReport _courseReportService;
        private readonly ICourseRemotes _courseRemotes;
        private readonly ICourseQuestionResponses _courseQuestionResponses;
        private readonly WebViewControl _webViewControl;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICourseRepository _courseRepository;
        private readonly ITestRepository _testRepository;
        private readonly ICourseConfigsXML _courseConfigsXml;

        /// <summary>
        /// The last report the page sent with a state event; null after each LoadAndPlayCourse
        /// until one arrives, and while null CreateTr falls back to an attendance report.
        /// </summary>
        private CourseReportModel _courseReport;
        /// <summary>
        /// Counts the questions, not games, prepared in the current course; reset to 0 for each
        /// course.
        /// </summary>
        private int _questionNumber;
        /// <summary>
        /// Answer periods opened since the last prepare event: PrepareInteraction sets 0 and
        /// StartAnswerPeriod adds one, so the first attempt is 1.
        /// </summary>
        private int _currentTry;
        /// <summary>
        /// Set by each prepare event; it chooses between the game and the normal serial answer
        /// period, the answer mapping of presses, and whether a bar chart may follow grading.
        /// </summary>
        private InteractionResponseType _responseType = InteractionResponseType.Multiple;
        /// <summary>
        /// One-shot timers; each is disposed and set to null by its Stop method before a new one is
        /// made, so at most one of each runs.
        /// </summary>
        private System.Threading.Timer _barChartTimer;
        private System.Threading.Timer _activityPauseTimer;
        /// <summary>
        /// LoadPlayer runs for every session, but the handlers are attached once; a second
        /// subscription would handle each page event twice.
        /// </summary>
        private bool _eventsSubscribed;

        public PlayerViewModel(IQuatetroConfig quatetroConfig, IQuatetroRegistry quatetroRegistry, IRegionManager regionManager,
            ISerialClass serialClass, IMessages messages, IWebViewControlService webViewControlService, IConnectionModel connectionModel,
            ICustomLogger customLogger, ICoursePlayback coursePlayback, ICourseData courseData, ICourseReport courseReport,
            ICourseRemotes courseRemotes, ICourseQuestionResponses courseQuestionResponses, WebViewControl webViewControl,
            IEventAggregator eventAggregator, ICourseRepository courseRepository, ITestRepository testRepository,
            ICourseConfigsXML courseConfigsXml)
        {
            _quatetroConfig = quatetroConfig;
            _quatetroRegistry = quatetroRegistry;
            _regionManager = regionManager;
            _serialClass = serialClass;
            _messages = messages;
            _webViewControlService = webViewControlService;
            _connectionModel = connectionModel;
            _customLogger = customLogger;
            _coursePlayback = coursePlayback;
            _courseData = courseData;
            _courseReportService = courseReport;
            _courseRemotes = courseRemotes;
            _courseQuestionResponses = courseQuestionResponses;
            _webViewControl = webViewControl;
            _eventAggregator = eventAggregator;
            _courseRepository = courseRepository;
            _testRepository = testRepository;
            _courseConfigsXml = courseConfigsXml;

            // The player keeps its own list of learners, filled by LoadPlayer.
            UserEnrolledList = new EnrolledUserList(messages);
            CoursePlaylistList = new List<IPlylist>();
            // The player starts on the web view with the pause screen and the message hidden.
            _showWebView = Visibility.Visible;
            _showPauseView = Visibility.Hidden;
            _showMsg = Visibility.Hidden;
        }

        #region Events

        public event EventHandler CloseRemovePopupViewEvent;
        public event EventHandler CloseChangePopupViewEvent;
        public event EventHandler CloseIdentifyPopupViewEvent;
        public event EventHandler CloseBarChartViewEvent;
        public event EventHandler CloseExitViewEvent;
        public event EventHandler ClosePlayerViewEvent;

        #endregion

        #region Commands

        // The commands take this view model in their constructors, so they are resolved on first use,
        // once the singleton exists.
        private static T Resolve<T>() => ContainerLocator.Container.Resolve<T>();

        /// <summary>
        /// Command caches filled on first read; after that the same instance is returned for the
        /// life of this view model.
        /// </summary>
        private ICommand _playerCloseExitViewCommand, _playerCloseViewCommand, _playerCloseViewEditPlaylistCommand,
            _playerExitViewCommand, _playerSkipFileCommand, _openManageRemotesCommand, _playerPlaylistContinueCommand,
            _playerPauseExitViewCommand, _courseExitReturnMainCommand, _pauseCommand, _remoteChangeCommand, _remoteIdCommand,
            _removePopupOkCommand, _closeRemovePopupViewCommand, _closeChangePopupViewCommand, _closeIdentifyPopupViewCommand,
            _closeBarChartViewCommand;
        private IRemovePlayerEnrolledUserCommand _removePlayerEnrolledUserCommand;

        public ICommand PlayerCloseExitViewCommand => _playerCloseExitViewCommand ??= Resolve<ICloseExitViewCommand>();
        public ICommand PlayerCloseViewCommand => _playerCloseViewCommand ??= Resolve<IClosePlayerWindowCommand>();
        public ICommand PlayerCloseViewEditPlaylistCommand => _playerCloseViewEditPlaylistCommand ??= Resolve<IClosePlayerWindowEditPlaylistCommand>();
        public ICommand PlayerExitViewCommand => _playerExitViewCommand ??= Resolve<ICourseExitViewCommand>();
        public ICommand PlayerSkipFileCommand => _playerSkipFileCommand ??= Resolve<ICourseSkipCommand>();
        public ICommand OpenManageRemotesCommand => _openManageRemotesCommand ??= Resolve<IOpenManageRemotesCommand>();
        /// <summary>
        /// Skip section has no command of its own: it returns the skip file command instance.
        /// </summary>
        public ICommand PlayerSkipSectionCommand => PlayerSkipFileCommand;
        public ICommand PlayerPlaylistContinueCommand => _playerPlaylistContinueCommand ??= Resolve<IPlaylistContinueCommand>();

        /// <summary>Exit asked from the pause screen between courses.</summary>
        public ICommand PlayerPauseExitViewCommand => _playerPauseExitViewCommand ??= Resolve<ICoursePauseExitViewCommand>();

        /// <summary>Yes in the exit dialogs: end the course with a record and leave the player.</summary>
        public ICommand CourseExitReturnMainCommand => _courseExitReturnMainCommand ??= Resolve<ICourseExitReturnMainCommand>();

        /// <summary>
        /// Pause is handled here, by TogglePause, not by a resolved command.
        /// </summary>
        public ICommand PauseCommand => _pauseCommand ??= new DelegateCommand(TogglePause);

        /// <summary>One instance serves both the remove button and the popup's OK, which removes the learner it was opened for.</summary>
        public ICommand RemovePlayerEnrolledUserCommand => _removePlayerEnrolledUserCommand ??= Resolve<IRemovePlayerEnrolledUserCommand>();
        /// <summary>
        /// The cast holds because RemovePlayerEnrolledUserCommand returns the
        /// IRemovePlayerEnrolledUserCommand instance it resolved, so OK reaches the same instance
        /// the remove button used.
        /// </summary>
        public ICommand RemovePopupOkCommand => _removePopupOkCommand ??= new DelegateCommand(() => ((IRemovePlayerEnrolledUserCommand)RemovePlayerEnrolledUserCommand).DeleteUser());
        public ICommand RemoteChangeCommand => _remoteChangeCommand ??= Resolve<IRemoteChangeCommand>();
        public ICommand RemoteIdCommand => _remoteIdCommand ??= Resolve<IRemoteIdCommand>();
        public ICommand CloseRemovePopupViewCommand => _closeRemovePopupViewCommand ??= new DelegateCommand(CloseRemovePopupView);
        public ICommand CloseChangePopupViewCommand => _closeChangePopupViewCommand ??= new DelegateCommand(CloseChangePopupView);
        public ICommand CloseIdentifyPopupViewCommand => _closeIdentifyPopupViewCommand ??= new DelegateCommand(CloseIdentifyPopupView);
        public ICommand CloseBarChartViewCommand => _closeBarChartViewCommand ??= Resolve<ICloseBarChartViewCommand>();

        /// <summary>The learners selected in the player's learner list; the remote commands act on the first.</summary>
        public IEnrolledUserList SelectedItemsPlayer => Resolve<IEnrolledUserList>("SelectedItemsPlayer");

        /// <summary>
        /// Resolves a registration by its name, as the shared lists are registered.
        /// </summary>
        private static T Resolve<T>(string name) => ContainerLocator.Container.Resolve<T>(name);

        #endregion

        #region Properties

        private IEnrolledUserList _userEnrolledList;
        public IEnrolledUserList UserEnrolledList
        {
            get => _userEnrolledList;
            set { _userEnrolledList = value; RaisePropertyChanged(); }
        }

        private bool _statusTopLeftRemoveDisplayRemote;
        public bool StatusTopLeftRemoveDisplayRemote
        {
            get => _statusTopLeftRemoveDisplayRemote;
            set { _statusTopLeftRemoveDisplayRemote = value; RaisePropertyChanged(); }
        }

        private bool _isOkButtonEnabled;
        public bool IsOKButtonEnabled
        {
            get => _isOkButtonEnabled;
            set { _isOkButtonEnabled = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Reset to false for each course and written into the training record by CreateTr.
        /// </summary>
        public bool UserSkippedWithKeys { get; set; }

        /// <summary>
        /// Set by LoadPlayer for each session; IsGbt is always its opposite.
        /// </summary>
        private bool _isKiosk;
        public bool IsKiosk => _isKiosk;
        public bool IsGbt => !_isKiosk;

        public string Close => _messages.getMessage("Close");
        public string TabHeaderText => _messages.getMessage("Player");
        public string Playlistcontinuetext => _messages.getMessage("Playlistcontinuetext");
        public string Of => _messages.getMessage("Of");
        public string TrainingActivitiesComplete => _messages.getMessage("TrainingActivitiesComplete");
        public string Loadingnextactivity => _messages.getMessage("Loadingnextactivity");

        /// <summary>
        /// Cleared after ClosePlayerView raises ClosePlayerViewEvent.
        /// </summary>
        public bool ClosingWindowInApp { get; set; }
        public bool RemoteUnansweredBusy { get; set; }

        private bool _playBackIsPaused;
        public bool PlayBackIsPaused
        {
            get => _playBackIsPaused;
            set { _playBackIsPaused = value; RaisePropertyChanged(); }
        }

        public ObservableCollection<IMenuCourseItem> EnrolledCourses => Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

        public IList<IPlylist> CoursePlaylistList { get; set; }
        /// <summary>
        /// The cursor into CoursePlaylistList; 0 at load, advanced by CourseComplete.
        /// </summary>
        public int CoursePlaylistIndex { get; set; }
        public ISequencer CurrentSequencer { get; set; }
        /// <summary>
        /// Set by CheckToSeeIfAllUsersAnswered each time it runs, even when no answer period is
        /// open.
        /// </summary>
        public int LastSavedUnansweredCount { get; set; }

        private bool _isCloseButtonEnabled = true;
        public bool IsCloseButtonEnabled
        {
            get => _isCloseButtonEnabled;
            set { _isCloseButtonEnabled = value; RaisePropertyChanged(); }
        }

        private bool _isPauseButtonEnabled;
        public bool IsPauseButtonEnabled
        {
            get => _isPauseButtonEnabled;
            set { _isPauseButtonEnabled = value; RaisePropertyChanged(); }
        }

        private bool _isExitPlayerButtonEnabled = true;
        public bool IsExitPlayerButtonEnabled
        {
            get => _isExitPlayerButtonEnabled;
            set { _isExitPlayerButtonEnabled = value; RaisePropertyChanged(); }
        }

        private string _playerText, _showFirstName, _showId, _showLastName, _showRemote, _showUnansweredUsers,
            _showUnansweredUsersCount, _popupMsg, _popupFirstName, _popupLastName, _popupRemoteId,
            _changeRmtBackgroundColor, _changeRmtForegroundColor;

        public string PlayerText { get => _playerText; set { _playerText = value; RaisePropertyChanged(); } }
        public string ShowFirstName { get => _showFirstName; set { _showFirstName = value; RaisePropertyChanged(); } }
        public string ShowId { get => _showId; set { _showId = value; RaisePropertyChanged(); } }
        public string ShowLastName { get => _showLastName; set { _showLastName = value; RaisePropertyChanged(); } }
        public string ShowRemote { get => _showRemote; set { _showRemote = value; RaisePropertyChanged(); } }
        public string ShowUnansweredUsers { get => _showUnansweredUsers; set { _showUnansweredUsers = value; RaisePropertyChanged(); } }
        public string ShowUnansweredUsersCount { get => _showUnansweredUsersCount; set { _showUnansweredUsersCount = value; RaisePropertyChanged(); } }
        public string PopupMsg { get => _popupMsg; set { _popupMsg = value; RaisePropertyChanged(); } }
        public string PopupFirstName { get => _popupFirstName; set { _popupFirstName = value; RaisePropertyChanged(); } }
        public string PopupLastName { get => _popupLastName; set { _popupLastName = value; RaisePropertyChanged(); } }
        public string PopupRemoteId { get => _popupRemoteId; set { _popupRemoteId = value; RaisePropertyChanged(); } }
        public string ChangeRmtBackgroundColor { get => _changeRmtBackgroundColor; set { _changeRmtBackgroundColor = value; RaisePropertyChanged(); } }
        public string ChangeRmtForegroundColor { get => _changeRmtForegroundColor; set { _changeRmtForegroundColor = value; RaisePropertyChanged(); } }

        private Visibility _showWebView, _showMsg, _showPauseView;
        public Visibility ShowWebView { get => _showWebView; set { _showWebView = value; RaisePropertyChanged(); } }
        public Visibility ShowMsg { get => _showMsg; set { _showMsg = value; RaisePropertyChanged(); } }
        public Visibility ShowPauseView { get => _showPauseView; set { _showPauseView = value; RaisePropertyChanged(); } }

        /// <summary>The active learners who have not answered the question being asked.</summary>
        public ObservableCollection<IEnrolledUser> UnansweredUserList { get; } = new ObservableCollection<IEnrolledUser>();
        /// <summary>
        /// Both names give the same collection instance; the count is not raised by the collection,
        /// so RefreshUnanswered raises it.
        /// </summary>
        public ObservableCollection<IEnrolledUser> UnansweredUsers => UnansweredUserList;
        public int UnansweredCount => UnansweredUserList.Count;

        private bool _statusTopLeftDisplayRemote;
        public bool StatusTopLeftDisplayRemote
        {
            get => _statusTopLeftDisplayRemote;
            set { _statusTopLeftDisplayRemote = value; RaisePropertyChanged(); }
        }

        private ListCollectionView _enrolledUsersCollectionView;
        public ListCollectionView EnrolledUsersCollectionView
        {
            get => _enrolledUsersCollectionView;
            set { _enrolledUsersCollectionView = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// One-shot timer for the current answer period, replaced when a new period starts and
        /// disposed when it is graded or unloaded.
        /// </summary>
        public System.Threading.Timer RemoteUnansweredTimer { get; set; }

        public bool AutoClosed { get; set; }
        /// <summary>
        /// Open from StartAnswerPeriod until grading, the all-answered check or unload; only while
        /// it is true does the answering timer take presses off the serial queue.
        /// </summary>
        public bool CanStartQuestionAnswer { get; set; }
        public Window PlayerWindow { get; set; }

        private int _noOfCoursesCompleted;
        public int NoOfCoursesCompleted
        {
            get => _noOfCoursesCompleted;
            set { _noOfCoursesCompleted = value; RaisePropertyChanged(); }
        }

        public Screen CurrentScreen { get; set; }

        private IList<IAudienceResponseResult> _audienceResponseGraph;
        public IList<IAudienceResponseResult> AudienceResponseGraph
        {
            get => _audienceResponseGraph;
            set { _audienceResponseGraph = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Cleared when the change or remove popup closes.
        /// </summary>
        public bool UpdatingUserInCP { get; set; }

        /// <summary>
        /// Null whenever the index is outside the list: with three entries, index 3 after the last
        /// course ends, or any index in an empty list.
        /// </summary>
        private IPlylist CurrentCourse => CoursePlaylistIndex >= 0 && CoursePlaylistIndex < CoursePlaylistList.Count
            ? CoursePlaylistList[CoursePlaylistIndex]
            : null;

        /// <summary>
        /// A missing key gives an empty string, so callers can parse or compare without a null
        /// check.
        /// </summary>
        private string Config(string key) => _quatetroConfig.getConfigValue(key) ?? string.Empty;

        /// <summary>
        /// "yes" in any casing is true; anything else, including a missing key, is false.
        /// </summary>
        private bool ConfigYes(string key) => Config(key).Equals("yes", StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// The COURSEPLAYER folder beside the config XML file: a file at dir\config.xml gives
        /// dir\COURSEPLAYER.
        /// </summary>
        private string TemplatesPath => Path.Combine(Path.GetDirectoryName(_quatetroConfig.xmlFileName) ?? string.Empty, "COURSEPLAYER");

        #endregion

        #region Loading and playing

        public void LoadPlayer(string courseCode)
        {
            try
            {
                // Kiosk mode when the player was opened on one course or when selfservice_mode is
                // yes.
                _isKiosk = !string.IsNullOrEmpty(courseCode) || ConfigYes("//training_module//selfservice_mode");
                SubscribeWebViewEvents();

                // The learners enrolled in the main window, by their unique id and remote.
                UserEnrolledList.Clear();
                // Each learner is copied into a new EnrolledUser, so the player's active flags and
                // answers live on these copies, not on the main window's rows.
                foreach (var user in Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList"))
                {
                    UserEnrolledList.Add(new EnrolledUser
                    {
                        Id = user.StudentNumber,
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        Remote = user.Remote,
                        RemoteBattery = user.RemoteBattery
                    });
                }
                // The collection view is made on the UI thread and starts filtered to active
                // learners.
                OnUi(() =>
                {
                    EnrolledUsersCollectionView = new ListCollectionView((System.Collections.IList)UserEnrolledList);
                    ChangeFilter(true);
                });

                // Kiosk plays the one course it was opened on; a guided session plays the whole playlist.
                var courses = string.IsNullOrEmpty(courseCode)
                    ? EnrolledCourses
                    : new ObservableCollection<IMenuCourseItem>(EnrolledCourses.Where(c => c.CourseId == courseCode));
                // The playlist is built from the built-in and creator course lists registered in
                // the container, together with the course repository.
                CoursePlaylistList = _coursePlayback.BuildCoursePlaylist(courses, _courseRepository, _quatetroConfig.DBConnectionString_OS,
                    Resolve<ObservableCollection<Icourse_config>>("BuiltInCourseList"),
                    Resolve<ObservableCollection<Icourse_config>>("CreatorCourseList"), _customLogger);
                // A new session restarts the cursor and the completed count.
                CoursePlaylistIndex = 0;
                NoOfCoursesCompleted = 0;
                // The playback service is told of the start with no completed course code, only
                // when the playlist has an entry.
                if (CurrentCourse != null)
                    _coursePlayback.UpdateCompletedAndNextCourseTaken(EnrolledCourses, null);

                ShowPauseView = Visibility.Hidden;
                ShowWebView = Visibility.Visible;
                LoadAndPlayCourse();
            }
            catch (Exception ex)
            {
                // Any failure in loading is logged and not thrown, so the window stays open as it
                // was.
                _customLogger.LogException(ex);
            }
        }

        public void LoadAndPlayCourse()
        {
            var course = CurrentCourse;
            // An empty or finished playlist goes to the pause screen, which shows the completion
            // text.
            if (course == null)
            {
                ModulePauseScreenSetup();
                return;
            }

            try
            {
                // The start time is kept on the playlist entry as text in year-month-day
                // hours:minutes:seconds form.
                course.CourseStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Per-course state is reset before loading, so answers and reports from the
                // previous course cannot leak into this one.
                _courseReport = null;
                _questionNumber = 0;
                _currentTry = 0;
                UserSkippedWithKeys = false;
                UserEnrolledList.ResetUsersEnrolledData();
                OnUi(() => UnansweredUserList.Clear());
                PlayerText = course.CourseTitle;
                _customLogger.Log("QUATETRO tracker -- Load course " + course.CourseCode + " (" + course.CourseType + ")", Category.Info, Priority.None);

                // The player page again: a course that ended left a blank page in its place.
                _webViewControlService.LoadSitePage(TemplatesPath);
                // Upper-cased once, so the type checks below ignore case.
                var type = course.CourseType.ToUpper();
                // The entry's locale if set, else the course default.
                var locale = string.IsNullOrEmpty(course.CourseLocale) ? course.CourseDefaultLocale : course.CourseLocale;
                var uiLocale = Config("//startup//locale");
                var debug = ConfigYes("//startup//debug");
                // A missing or unknown bottombar_show value falls back to remote_names.
                if (!Enum.TryParse(Config("//training_module//bottombar_show"), out ActivityBarContexts activityBar))
                    activityBar = ActivityBarContexts.remote_names;

                // A company course loads no course content: its file opens on its own, and a zip
                // file is flagged as such by the argument.
                if (type == "COMPANY")
                {
                    // The file or link opens in its own application; the page shows the course's title.
                    new Model.CompanySpecificModel(_customLogger, _messages, _quatetroRegistry, course)
                        .OpenCompanyFile(course.CompanyFile.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase));
                    _webViewControlService.LoadCompanySpecific(course.CourseTitle, locale, course.CourseCode, TemplatesPath,
                        TemplatesPath, PlayMode, 100, activityBar, IsGbt, debug, uiLocale, null);
                }
                else
                {
                    string courseBasePath, manifestPath, courseData = null, version = null;
                    var isCreator = type == "CREATOR";
                    var isPlaybook = type == "SCB";
                    var subLocale = isPlaybook && !string.IsNullOrEmpty(course.CourseSubtitleLocale) &&
                                    !course.CourseSubtitleLocale.Equals("none", StringComparison.OrdinalIgnoreCase)
                        ? course.CourseSubtitleLocale
                        : null;
                    // Passing is 100 unless a test or evaluation course reads its own percentage
                    // below.
                    var passing = 100;
                    // Linked and standalone tests: a type ending in EVAL is an evaluation,
                    // anything else a test; questions and passing percentage come from the
                    // repositories and the page files from the templates folder.
                    if (type.Contains("LINKED") || type.Contains("STANDALONE"))
                    {
                        var testType = type.EndsWith("EVAL") ? "EVAL" : "TEST";
                        var testCourse = _courseRepository.GetTestCoursePlusQuestionAndAnswer(course.CourseCode);
                        courseData = _courseData.GetTestEvalCourseData(testCourse, testType);
                        passing = _testRepository.GetTestPassingPercentageByCourseIdAndType(course.CourseCode, testType);
                        courseBasePath = TemplatesPath;
                        manifestPath = TemplatesPath;
                    }
                    else if (isCreator || isPlaybook)
                    {
                        // Creator and SCB courses live under the client media folder in _CREATOR
                        // or _SCB plus the folder of CompanyFile, and their manifest is LaunchFile
                        // there.
                        courseBasePath = Path.Combine(_quatetroRegistry.ClientMediaLocation, isCreator ? "_CREATOR" : "_SCB",
                            Path.GetDirectoryName(course.CompanyFile) ?? string.Empty);
                        manifestPath = Path.Combine(courseBasePath, course.LaunchFile ?? string.Empty);
                        version = _courseRepository.GetTestCourse(course.CourseCode)?.Version;
                    }
                    else
                    {
                        // Other courses are module folders: course X in locale en-US reads
                        // X\xml_en-US\config.xml under the module location.
                        courseBasePath = Path.Combine(_quatetroRegistry.ModuleLocation, course.CourseCode);
                        manifestPath = Path.Combine(courseBasePath, "xml_" + locale, "config.xml");
                        version = _courseConfigsXml.ReadConfigForLocale(courseBasePath, locale)?.Version;
                    }

                    // results_timer is in seconds; a missing, non-numeric, zero or negative value
                    // gives 8.
                    int.TryParse(Config("//training_module//results_timer"), out var autoCloseInterval);
                    _webViewControlService.LoadCourse(locale, TemplatesPath, courseBasePath, manifestPath, courseData, PlayMode,
                        passing, activityBar, IsGbt, debug, null, ConfigYes("//training_module//captions"), course.CourseFBNum,
                        course.IsGameShowSelected, ConfigYes("//training_module//remediation_prevention"), course.CourseResponse,
                        ConfigYes("//training_module//results_timer_autoclose"), autoCloseInterval > 0 ? autoCloseInterval : 8,
                        subLocale, uiLocale, isCreator, isPlaybook, false, version, version, null);
                }

                // Only active learners are registered with the page, so inactive ones take no part
                // in this course.
                foreach (var user in UserEnrolledList.Where(u => u.Active))
                    _webViewControlService.AddUser(user.Id, user.FirstName, user.LastName, user.Remote);

                // The course starts before the pause button is enabled and the answering timer is
                // restarted.
                _webViewControlService.StartCourse();
                IsPauseButtonEnabled = true;
                PlayBackIsPaused = false;
                StartPlayerAnsweringTimer();
            }
            catch (Exception ex)
            {
                // A failure here is logged; the web view keeps whatever had loaded by then.
                _customLogger.LogException(ex);
            }
        }

        private InteractionContexts PlayMode
        {
            get
            {
                // Kiosk mode wins over the app state; otherwise MOUSE, in any casing, plays in
                // mouse mode and every other value in GBT mode.
                if (_isKiosk) return InteractionContexts.KIOSK;
                var mode = Resolve<IAppState>().PlayMode ?? string.Empty;
                return mode.Equals("MOUSE", StringComparison.InvariantCultureIgnoreCase) ? InteractionContexts.MOUSE_MODE : InteractionContexts.GBT;
            }
        }

        private void TogglePause()
        {
            // The flag is flipped after the call; the page's playing and paused events set it
            // again as well.
            if (PlayBackIsPaused)
                _webViewControlService.UnPauseCourse();
            else
                _webViewControlService.PauseCourse();
            PlayBackIsPaused = !PlayBackIsPaused;
        }

        public void StopCourse()
        {
            _webViewControlService.StopCourse();
        }

        /// <summary>Stops the course in the page and the answer period; the playlist keeps its entries.</summary>
        public void UnloadCourse()
        {
            try
            {
                // The gate closes first, so the answering timer stops taking presses before the
                // serial answer period ends.
                CanStartQuestionAnswer = false;
                StopBarChartTimer();
                RemoteUnansweredTimer?.Dispose();
                RemoteUnansweredTimer = null;
                // The serial answer period is ended only when a question is playing on an open
                // port; the flag is cleared in every case.
                if (_serialClass.PlayingQuestion && _serialClass.IsCOMPortOpen)
                    _serialClass.EndQuestionAnswerPeriod();
                _serialClass.PlayingQuestion = false;
                StopCourse();
                // The blank page replaces the course; LoadAndPlayCourse loads the player page over
                // it again.
                _webViewControlService.LoadBlankPage(CourseStateModel.CourseState.stopped);
                IsPauseButtonEnabled = false;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        public void UnloadPlayer(bool clearPlaylist)
        {
            // The answering and pause timers stop before the course is unloaded, so neither can
            // act on a course being taken down.
            DisposePlayerAnsweringTimer();
            StopActivityPauseTimer();
            UnloadCourse();
            // With clearPlaylist false the playlist and cursor stay as they were.
            if (clearPlaylist)
            {
                CoursePlaylistList = new List<IPlylist>();
                CoursePlaylistIndex = 0;
                NoOfCoursesCompleted = 0;
            }
            ShowPauseView = Visibility.Hidden;
            ShowWebView = Visibility.Visible;
        }

        /// <summary>
        /// Between courses: the pause screen with the progress, continued by the facilitator when
        /// module_pause is on, else after a moment. After the last course the screen says so; a kiosk
        /// closes the player.
        /// </summary>
        public void ModulePauseScreenSetup()
        {
            // A pending auto-continue from an earlier call is stopped so that only one can fire.
            StopActivityPauseTimer();
            ShowWebView = Visibility.Hidden;
            ShowPauseView = Visibility.Visible;
            IsPauseButtonEnabled = false;
            // Past the end of the playlist the completion text is shown and nothing more is
            // loaded, unless in kiosk mode, which closes the player.
            if (CurrentCourse == null)
            {
                PlayerText = TrainingActivitiesComplete;
                if (_isKiosk)
                    OnUi(() => PlayerCloseViewEditPlaylistCommand.Execute(null));
                return;
            }

            // At index 1 of 3 entries the text reads the continue text, then 2, the word for of, 3
            // and the next title.
            PlayerText = $"{Playlistcontinuetext} {CoursePlaylistIndex + 1} {Of} {CoursePlaylistList.Count}: {CurrentCourse.CourseTitle}";
            // Without module_pause set to yes, or in kiosk mode, the next course continues by
            // itself after 3000 ms; otherwise the screen waits for the continue command.
            if (!ConfigYes("//training_module//module_pause") || _isKiosk)
            {
                PlayerText = Loadingnextactivity + " " + CurrentCourse.CourseTitle;
                // The timer fires on a pool thread, so the continue command runs through OnUi.
                _activityPauseTimer = new System.Threading.Timer(_ => OnUi(() => PlayerPlaylistContinueCommand.Execute(null)),
                    null, 3000, System.Threading.Timeout.Infinite);
            }
        }

        public void StopActivityPauseTimer()
        {
            _activityPauseTimer?.Dispose();
            _activityPauseTimer = null;
        }

        public void PlayNextFileInSequencer(int num)
        {
            // Without a sequencer the call does nothing.
            if (CurrentSequencer != null) CurrentSequencer.SequencerIndex = num;
        }

        #endregion

        #region Training record

        public void CreateTr(EndOfCourseStatus status, CourseReportModel courseReport = null)
        {
            try
            {
                var course = CurrentCourse;
                // Without a current course no record is written.
                if (course == null) return;
                // The report used is the argument if given, else the page's last report, else an
                // attendance report of the enrolled learners.
                courseReport ??= _courseReport ?? AttendanceReport(course);
                var menuCourse = _coursePlayback.GetCurrentEnrolledCourse(EnrolledCourses, course.CourseCode);
                var locales = menuCourse?.LanguageListKeyValuePairs ?? new ObservableCollection<KeyValuePair<string, string>>();
                IDbUser facilitator = null;
                // A failed facilitator lookup is ignored and the record is written with no
                // facilitator.
                try { facilitator = Resolve<IUserViewModel>().FacilitatorUser; } catch (Exception) { }

                var courseTrainingRecord = Resolve<ICourseTrainingRecord>();
                // The record is built from the playlist and cursor, then turned into elements and
                // written for the given status.
                var record = courseTrainingRecord.BuildTrainingRecord(courseReport, CoursePlaylistList, CoursePlaylistIndex, status,
                    UserSkippedWithKeys, true, facilitator, _courseRepository, locales, Resolve<IAppState>().PlayMode);
                courseTrainingRecord.CreateXmlAndWriteTrainingRecord(status, courseTrainingRecord.CreateTrainingRecordElements(record));
            }
            catch (Exception ex)
            {
                // A failure to build or write the record is logged and does not stop the caller.
                _customLogger.LogException(ex);
            }
        }

        /// <summary>A course the page sent no report for (an attendance course): its learners, no questions.</summary>
        private CourseReportModel AttendanceReport(IPlylist course)
        {
            // Every enrolled learner is included, active or not, marked complete with no answers,
            // under the course's code and title.
            return new CourseReportModel
            {
                CourseId = course.CourseCode,
                CourseName = course.CourseTitle,
                ReportQuestionGroups = new List<ReportQuestionGroupModel>(),
                Users = UserEnrolledList.Select(u => new UserModel
                {
                    UserId = u.Id, FirstName = u.FirstName, LastName = u.LastName, RemoteId = u.Remote,
                    Active = u.Active, Complete = true, UserAnswers = new List<UserAnswerModel>()
                }).ToList()
            };
        }

        /// <summary>
        /// Brings each learner's answers up to date from the page's last report (one answer slot per
        /// attempt of each question) and scores them.
        /// </summary>
        public void ScoreUsersBiAnswers()
        {
            // Nothing is scored until the page has sent a report with question groups and users.
            if (_courseReport?.ReportQuestionGroups == null || _courseReport.Users == null) return;
            // Questions from every group in one list, in report order; a group without questions
            // adds none.
            var questions = _courseReport.ReportQuestionGroups.SelectMany(g => g.ReportQuestions ?? new List<ReportQuestionModel>()).ToList();
            foreach (var user in UserEnrolledList)
            {
                // The learner's answers are found by user id; a learner missing from the report
                // gets an empty list.
                var answers = _courseReport.Users.FirstOrDefault(u => u.UserId == user.Id)?.UserAnswers?
                    .SelectMany(a => a.Questions ?? new List<UserAnswerQuestionModel>()).ToList() ?? new List<UserAnswerQuestionModel>();
                user.BiAnswerList.Clear();
                foreach (var question in questions)
                {
                    // With FeedbackNum 1 and three recorded answers the first argument is max(1, 3
                    // - 1) = 2, and the loop fills QAnswer[0], [1] and [2] in report order.
                    var data = new BiAnswerData(Math.Max(question.FeedbackNum, answers.Count(a => a.QuestionId == question.QuestionId) - 1), question.Graded)
                    {
                        QNum = question.QuestionId
                    };
                    var attempt = 0;
                    foreach (var answer in answers.Where(a => a.QuestionId == question.QuestionId))
                    {
                        data.QAnswer[attempt++] = answer.AnswerId;
                        // The question counts as correct when any attempt was correct.
                        data.IsCorrect |= answer.Correct;
                    }
                    user.BiAnswerList.Add(data);
                }
            }
            // Scoring runs only when at least one learner is active.
            if (UserEnrolledList.Any(u => u.Active)) UserEnrolledList.ScoreUsers();
        }

        public bool CheckIfAllQuestionsAnswered()
        {
            return UserEnrolledList.CheckIfAllQuestionsAnswered();
        }

        #endregion

        #region Page events

        private void SubscribeWebViewEvents()
        {
            if (_eventsSubscribed) return;
            _eventsSubscribed = true;
            var api = _webViewControl.WebViewApi;
            // Once the index page has loaded, the parser and player versions are requested.
            api.IndexPageLoadedEvent += (s, e) => api.GetParserPlayerVersions();
            api.ParserVersionsCheckedEvent += (s, e) =>
            {
                // The first value, when it is a string, is stored as the course parser version.
                if (e?.Length > 0 && e[0] is string parser)
                    _quatetroConfig.UpdateConfigValue("//training_module//course_parser_version", parser);
            };
            api.ConsoleLogEvent += (s, e) => _customLogger.Log("Course player: " + (e as ConsoleMessageEventArgsType)?.Message, Category.Debug, Priority.Low);
            api.CoursePlayingEvent += (s, e) => OnUi(() => { PlayBackIsPaused = false; IsPauseButtonEnabled = true; });
            api.CoursePausedEvent += (s, e) => OnUi(() => PlayBackIsPaused = true);
            api.PrepareQuestionEvent += (s, e) => OnUi(() => PrepareInteraction(e, InteractionResponseType.Multiple));
            api.PrepareGameEvent += (s, e) => OnUi(() => PrepareInteraction(e, InteractionResponseType.Game));
            api.GetInteractionResponsesEvent += (s, e) => OnUi(() => StartAnswerPeriod(e));
            api.UserAnsweredEvent += (s, e) => OnUi(() => UserAnswered(e?.Length > 0 ? e[0] as string : null));
            // The all-answered event exists only on the concrete WebViewApi, so other
            // implementations never trigger this check.
            if (api is WebViewApi webViewApi)
                webViewApi.AllAnsweredEvent += (s, e) => OnUi(() => CheckToSeeIfAllUsersAnswered(false));
            api.InteractionGradedEvent += (s, e) => OnUi(() => InteractionGraded(e));
            api.QuestionGroupCompleteEvent += (s, e) => OnUi(() => UpdateReport(e));
            api.CourseCompleteEvent += (s, e) => OnUi(() => CourseComplete(e));
            api.CourseSkippedEvent += (s, e) => OnUi(() => PlayerSkipFileCommand.Execute(null));
            api.ManageRemotesRequestedEvent += (s, e) => OnUi(() => OpenManageRemotesCommand.Execute(null));
            // A playback failure is only logged; the course is not unloaded or skipped.
            api.CoursePlaybackFailedEvent += (s, e) =>
                _customLogger.Log("QUATETRO tracker -- Course playback failed: " + CurrentCourse?.CourseCode, Category.Exception, Priority.High);
        }

        private static void OnUi(Action action)
        {
            // Runs the action inline when there is no application dispatcher or the caller is
            // already on its thread; otherwise Invoke waits until the UI thread has run it.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess()) action();
            else dispatcher.Invoke(action);
        }

        private void UpdateReport(CourseStateEventArgsModel e)
        {
            // An event without a report leaves the last one in place.
            if (e?.CourseReport == null) return;
            _courseReport = e.CourseReport;
            try
            {
                // A failure in the feedback view is logged; the stored report is kept.
                Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel").Update(e);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        private void PrepareInteraction(CourseStateEventArgsModel e, InteractionResponseType responseType)
        {
            UpdateReport(e);
            _responseType = responseType;
            _currentTry = 0;
            // A game resets the learners' not-answered state and does not count as a question; a
            // question adds one to the count.
            if (responseType == InteractionResponseType.Game)
                UserEnrolledList.ResetGameNotAnsweredStatus();
            else
                _questionNumber++;
            UserEnrolledList.StartScoreTimers();
        }

        private void StartAnswerPeriod(CourseStateEventArgsModel e)
        {
            UpdateReport(e);
            _currentTry++;
            // Every active learner starts the period unanswered.
            UnansweredUserList.Clear();
            foreach (var user in UserEnrolledList.Where(u => u.Active)) UnansweredUserList.Add(user);
            RefreshUnanswered();
            CanStartQuestionAnswer = true;
            // The remotes are opened only in CLICKER mode, in any casing, with an open port; other
            // modes answer through the page.
            if (Resolve<IAppState>().PlayMode?.ToUpper() == "CLICKER" && _serialClass.IsCOMPortOpen)
            {
                // The remotes' keep-alive keeps them answering while this is set.
                _serialClass.PlayingQuestion = true;
                if (_responseType == InteractionResponseType.Game) _serialClass.StartGameQuestionAnswerPeriod();
                else _serialClass.StartQuestionAnswerPeriod();
            }
            StartRemotesUnansweredTimer();
        }

        private void UserAnswered(string userId)
        {
            // An unknown or repeated id leaves the list as it is, but the display is refreshed in
            // any case.
            var user = UnansweredUserList.FirstOrDefault(u => u.Id == userId);
            if (user != null) UnansweredUserList.Remove(user);
            RefreshUnanswered();
        }

        private void RefreshUnanswered()
        {
            // Two unanswered learners show as their full names joined by a comma and the count
            // "2".
            ShowUnansweredUsers = string.Join(", ", UnansweredUserList.Select(u => u.FullName));
            ShowUnansweredUsersCount = UnansweredUserList.Count.ToString();
            RaisePropertyChanged(nameof(UnansweredCount));
        }

        private void InteractionGraded(CourseStateEventArgsModel e)
        {
            UpdateReport(e);
            CanStartQuestionAnswer = false;
            // Grading closes the answer period: gate, unanswered timer and serial period are all
            // ended before the results are shown.
            RemoteUnansweredTimer?.Dispose();
            RemoteUnansweredTimer = null;
            if (_serialClass.PlayingQuestion && _serialClass.IsCOMPortOpen)
                _serialClass.EndQuestionAnswerPeriod();
            _serialClass.PlayingQuestion = false;

            // A bar chart follows only courses with CourseResponse set and only for questions, not
            // games; it opens only when there are results to show.
            if (CurrentCourse?.CourseResponse == true && _responseType != InteractionResponseType.Game)
            {
                var results = _courseQuestionResponses.GetAudienceResponseResults(_courseReport);
                AudienceResponseGraph = results;
                // Read here so the bar chart knows whether to close by itself.
                AutoClosed = ConfigYes("//training_module//results_timer_autoclose");
                if (results.Count > 0) Resolve<IBarChartViewCommand>().Execute(null);
            }
        }

        private void CourseComplete(CourseStateEventArgsModel e)
        {
            // The final report is stored first so that scoring and the record use it.
            UpdateReport(e);
            var course = CurrentCourse;
            if (course == null) return;
            ScoreUsersBiAnswers();
            CreateTr(EndOfCourseStatus.Complete, _courseReport);
            _customLogger.Log("QUATETRO tracker -- Course complete: " + course.CourseCode, Category.Info, Priority.None);
            // The course is unloaded after the record is written, then marked complete and the
            // cursor moved on.
            UnloadCourse();
            _coursePlayback.UpdateCompletedAndNextCourseTaken(EnrolledCourses, course.CourseCode);
            NoOfCoursesCompleted++;
            // The cursor moves before the pause screen is set up, so that screen shows the next
            // course or, past the end, the completion text.
            CoursePlaylistIndex++;
            Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel").ResetRealTimeFeedback();
            ModulePauseScreenSetup();
        }

        #endregion

        #region Remotes

        public void StartPlayerAnsweringTimer()
        {
            var timer = Resolve<IPlayerTimer>();
            // The previous timer is disposed before a new one is set, so one 100 ms poll runs at a
            // time.
            timer.disposeTimer();
            timer.setTimer(AnsweringTimer_Elapsed, 100);
        }

        public void DisposePlayerAnsweringTimer()
        {
            Resolve<IPlayerTimer>().disposeTimer();
        }

        /// <summary>
        /// In an answer period, hands each press waiting on the serial queue to the page as the learner's
        /// answer; outside one the presses stay there for the identify and change popups.
        /// </summary>
        private void AnsweringTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Presses are handed on only while an answer period is open and the serial side is
                // not busy; each loop takes one press.
                while (CanStartQuestionAnswer && _serialClass.GetBufferQueue.Count > 0 && !_serialClass.ProcessInProgress)
                {
                    var remote = _serialClass.iremoveItemFromQueue();
                    // A null item ends this tick; the next tick tries again.
                    if (remote == null) break;
                    _courseRemotes.GetRemoteFriendlys(Resolve<IRemotesModel>(), remote, out var friendlyRemote, out var friendlyAnswer);
                    // The press is mapped for the response type and the configured clicker_type.
                    friendlyAnswer = _courseRemotes.PossibleResetFriendlyAnswer(_responseType, Config("//training_module//clicker_type"), friendlyAnswer);
                    var user = _courseRemotes.GetRemoteUser(friendlyRemote.ToString(), remote, UserEnrolledList);
                    // A press from a remote with no matching learner is dropped; it has already
                    // left the queue.
                    if (user == null) continue;
                    _webViewControlService.AddRemoteAnswer(user.Id, friendlyAnswer.ToString(), DateTime.Now, remote.RemoteBattery);
                    // The timer runs on a pool thread, so the unanswered list changes on the UI
                    // thread.
                    OnUi(() => UserAnswered(user.Id));
                }
            }
            catch (Exception ex)
            {
                // Failures are logged so that one bad press does not stop later ticks.
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// After clicker_unanswered_timeout seconds of an answer period, the facilitator is offered
        /// the remotes that have not answered.
        /// </summary>
        public void StartRemotesUnansweredTimer()
        {
            RemoteUnansweredTimer?.Dispose();
            // A missing, non-numeric, zero or negative timeout starts no timer; 30 fires once
            // after 30000 ms.
            if (!long.TryParse(Config("//settings//clicker_unanswered_timeout"), out var seconds) || seconds <= 0) return;
            RemoteUnansweredTimer = new System.Threading.Timer(_ => OnUi(() =>
            {
                // The gate and count are checked again when it fires, since the period may have
                // ended or everyone may have answered.
                if (CanStartQuestionAnswer && UnansweredUserList.Count > 0) OpenManageRemotesCommand.Execute(null);
            }), null, seconds * 1000, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Ends the answer collection once every active learner has answered; from the manage remotes
        /// dialog the facilitator has chosen to go on, so it ends it in any case.
        /// </summary>
        public void CheckToSeeIfAllUsersAnswered(bool calledFromManageRemotes)
        {
            LastSavedUnansweredCount = UnansweredUserList.Count;
            // Outside an answer period only the count is saved.
            if (!CanStartQuestionAnswer) return;
            if (UnansweredUserList.Count == 0 || calledFromManageRemotes)
            {
                CanStartQuestionAnswer = false;
                // Closes the gate before telling the page the interaction is complete, so the
                // answering timer takes no further presses.
                _webViewControlService.InteractionComplete();
            }
        }

        public bool ShowOnlyActive(object sender)
        {
            // The filter predicate: only IEnrolledUser items that are active pass.
            return sender is IEnrolledUser user && user.Active;
        }

        /// <summary>A true selection shows only the active learners; anything else shows all of them.</summary>
        public void ChangeFilter(object selItem)
        {
            if (EnrolledUsersCollectionView == null) return;
            // Only a boxed true turns the filter on; false, null or any other value removes it.
            EnrolledUsersCollectionView.Filter = selItem is true ? ShowOnlyActive : null;
        }

        #endregion

        #region Closing views

        public void ClosePlayerView(bool clearPlaylist)
        {
            // The player is unloaded before the close event, so handlers see the course already
            // stopped.
            UnloadPlayer(clearPlaylist);
            ClosePlayerViewEvent?.Invoke(this, EventArgs.Empty);
            ClosingWindowInApp = false;
        }

        public void CloseExitView() => CloseExitViewEvent?.Invoke(this, EventArgs.Empty);

        public void CloseBarChartView() => CloseBarChartViewEvent?.Invoke(this, EventArgs.Empty);

        public void CloseIdentifyPopupView()
        {
            // The identify poller takes presses off the serial queue, so it must not outlive its popup.
            Resolve<IPlayerPopupTimer>().disposeTimer();
            CloseIdentifyPopupViewEvent?.Invoke(this, EventArgs.Empty);
        }

        public void CloseChangePopupView()
        {
            ((IRemoteChangeCommand)RemoteChangeCommand).StopTimer();
            UpdatingUserInCP = false;
            CloseChangePopupViewEvent?.Invoke(this, EventArgs.Empty);
        }

        public void CloseRemovePopupView()
        {
            UpdatingUserInCP = false;
            CloseRemovePopupViewEvent?.Invoke(this, EventArgs.Empty);
        }

        public void StartCloseTimer()
        {
            // A previous close timer is stopped first; results_timer 5 closes the chart after 5000
            // ms, and a missing or non-positive value after 8 seconds.
            StopBarChartTimer();
            int.TryParse(Config("//training_module//results_timer"), out var seconds);
            // The timer fires on a pool thread, so the close event is raised through OnUi.
            _barChartTimer = new System.Threading.Timer(_ => OnUi(CloseBarChartView), null,
                (seconds > 0 ? seconds : 8) * 1000, System.Threading.Timeout.Infinite);
        }

        public void StopBarChartTimer()
        {
            _barChartTimer?.Dispose();
            _barChartTimer = null;
        }

        #endregion
    }
}
