/*
 * Drives an embedded browser course player from .NET. Resource handlers map local template, font
 * and course folders to virtual URLs, and a script runner calls named functions on the page's
 * controller objects. Messages the page sends back become .NET events. LoadCourse either hands
 * course JSON straight to the page, or checks a cached config.json and asks the page to parse the
 * course when the cache is missing or out of date; the parsed result returns as a parsedCourse
 * message, is written to disk and then loaded. ParserCheck treats an unknown parser version as
 * stale, so the reply to GetParserPlayerVersions must arrive before LoadCourse for the cache to be
 * used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Alchemy.WebView.Helpers;
using Alchemy.WebView.Infrastructure;
using Alchemy.WebView.Interfaces;
using Alchemy.WebView.Models;
using EO.WebBrowser;
using Exception = System.Exception;

namespace Alchemy.WebView
{
    public class WebViewApi : IWebViewApi
    {
        /// <summary>
        /// CourseEventHandler subscribers get the page's raw argument array, while
        /// CourseStateEventHandler subscribers get a model parsed from those arguments.
        /// </summary>
        public delegate void CourseEventHandler(object sender, object[] e);
        public delegate void CourseStateEventHandler(object sender, CourseStateEventArgsModel e);
        public delegate void TemplateChangedEventHandler(object sender, SlideChangedEventArgsModel e);

        /// <summary>
        /// Root of every virtual URL below; each LocalHandler maps one prefix under it to a folder
        /// on disk, so the page reaches templates, fonts and course files as ordinary web requests.
        /// </summary>
        private const string BaseUrl = "http://localfiles.courseplayer.example/";
        /// <summary>
        /// The course, templates and fonts prefixes are fixed per instance; the course-subtitle
        /// prefix is built separately in LoadCourse.
        /// </summary>
        private readonly string _courseUrl = BaseUrl + "course" + "/";

        private readonly string _templatesUrl = BaseUrl + "COURSEPLAYER" + "/";
        private readonly string _fontsUrl = BaseUrl + "FONTS" + "/";

        /// <summary>
        /// Set by the main constructor; the mock-events constructor leaves all three unset.
        /// </summary>
        private readonly IFileIO _fileIO;
        private readonly IJsRunner _jsRunner;
        private readonly IWebView _webView;

        /// <summary>
        /// Built by each LoadCourse call and completed later by LoadCourseJs, which fills in the
        /// course data; HandleParsedCourse relies on it still holding the arguments of the load
        /// that requested the parse.
        /// </summary>
        private StartCourseArgsModel _courseArgs;
        /// <summary>
        /// Set only on the LoadCourse paths that read or parse from disk; GetConfigJsonPath builds
        /// every config.json path from it.
        /// </summary>
        private string _courseBasePath;
        /// <summary>
        /// The course handlers are replaced on every load, unlike the templates and font handlers,
        /// which are registered once.
        /// </summary>
        private LocalHandler _courseHandler;
        private LocalHandler _courseSubHandler;
        /// <summary>
        /// Assigned only when a subtitle locale is given and never cleared afterwards.
        /// </summary>
        private string _courseSubUrl;
        /// <summary>
        /// Rebuilt in WebView_JSExtInvoke for every message from the page.
        /// </summary>
        private Dictionary<ControllerEvents, CourseStateEventHandler> _eventPairs;

        private LocalHandler _templatesHandler;
        private LocalHandler _localFontHandler;

        /// <summary>
        /// Parser version reported in a parserPlayerVersions message; while it is null, ParserCheck
        /// treats every cached course as stale.
        /// </summary>
        private string _CP_ParserVersion;
        private string _CP_Version;

        // public methods, events and event handlers
        public event EventHandler ConsoleLogEvent;
        public event EventHandler LoadCompletedEvent;
        public event EventHandler LoadFailedEvent;
        public event EventHandler ScriptCallDoneEvent;
        public event EventHandler WorkerProcessFailedEvent;
        public event EventHandler ClosedEvent;
        public event EventHandler CrashReportEvent;
        public event EventHandler NewWindowEvent;

        /// <summary>
        /// Raised from the switch in WebView_JSExtInvoke with the page's raw argument array, except
        /// IndexPageLoadedEvent, which LoadSitePage raises with null.
        /// </summary>
        public event CourseEventHandler IndexPageLoadedEvent;
        public event CourseEventHandler ParserVersionsCheckedEvent;
        public event CourseEventHandler ControllerLoadedEvent;
        public event CourseEventHandler CourseStartedEvent;
        public event CourseEventHandler UserEnrolledEvent;
        public event CourseEventHandler UserUpdatedEvent;
        public event CourseEventHandler UserAnsweredEvent;
        public event CourseEventHandler AllAnsweredEvent;
        public event CourseEventHandler CourseStateEvent;
        /// <summary>
        /// Each of these that CreateEventPairs lists is raised through that table with a
        /// CourseStateEventArgsModel built by MakeCourseStateEventArgs.
        /// </summary>
        public event CourseStateEventHandler CoursePlayingEvent;
        public event CourseStateEventHandler CoursePausedEvent;
        public event CourseStateEventHandler CourseStoppedEvent;
        public event CourseStateEventHandler CourseSkippedEvent;
        public event CourseStateEventHandler PrepareQuestionEvent;
        public event CourseStateEventHandler PrepareGameEvent;
        public event CourseStateEventHandler GetInteractionResponsesEvent;
        public event CourseStateEventHandler CourseCompleteEvent;
        public event CourseStateEventHandler CoursePlaybackFailedEvent;
        public event CourseStateEventHandler InteractionGradedEvent;
        public event CourseStateEventHandler QuestionGroupCompleteEvent;
        public event CourseStateEventHandler ExitRequestedEvent;
        public event CourseStateEventHandler ManageRemotesRequestedEvent;
        /// <summary>
        /// Raised for slideChanged messages, carrying only the slide type derived from the template
        /// name.
        /// </summary>
        public event TemplateChangedEventHandler SlideChangedEvent;

        /// <summary>
        /// Subscribes the load, script, console and message handlers to the given event source and
        /// does nothing else: no script runner, file access, web view or runtime options are set.
        /// </summary>
        public WebViewApi(IMockWebViewEvents mockWebViewEvents)
        {
            mockWebViewEvents.LoadCompleted += WebView_LoadCompleted;
            mockWebViewEvents.LoadFailed += WebView_LoadFailed;
            mockWebViewEvents.ScriptCallDone += WebView_ScriptCallDone;
            mockWebViewEvents.ConsoleMessage += WebView_ConsoleMessage;
            mockWebViewEvents.JSExtInvoke += WebView_JSExtInvoke;
        }

        // constructor
        public WebViewApi(IWebView webv) : this(webv, false, new JsRunner(webv), new FileIO(), null)
        {
        }

        /// <summary>
        /// Uses the default JsRunner and FileIO; a non-empty eoChildLocation moves the browser into
        /// a separate worker process.
        /// </summary>
        public WebViewApi(IWebView webv, bool enableDebug, string eoChildLocation) : this(webv,
            enableDebug,
            new JsRunner(webv), new FileIO(), eoChildLocation)
        {
        }

        /// <summary>
        /// The runtime settings and the two runtime events used here are static, so each new
        /// instance changes them for the whole process and adds another pair of handlers.
        /// </summary>
        public WebViewApi(
            // wrapper for actual WebView
            IWebView webv,
            bool enableDebugMode,
            // class for Running JS outside of Alchemy API
            IJsRunner jsRunner,
            // class for writing to file system
            IFileIO fileIo,
            
            // location of Alchemy.WebView.ChildWorker
            string eoChildLocation
        )
        {
            // The worker-process settings are applied only when a worker executable location is
            // given; otherwise the runtime keeps its defaults.
            if (!string.IsNullOrEmpty(eoChildLocation))
            {
                EO.Base.Runtime.EnableEOWP = true;
                EO.Base.Runtime.InitWorkerProcessExecutable(eoChildLocation);
                EO.Base.Runtime.EnableCrashReport = false;
                EO.Base.Runtime.ApplicationID = "BriraTix.exe";
            }

            string licenseStr = "YOUR_EO_LICENSE_KEY";
            EO.WebBrowser.Runtime.AddLicense(licenseStr);

            EO.Base.Runtime.Exception += WebView_RuntimeException;
            EO.Base.Runtime.CrashDataAvailable += WebView_CrashDataAvailable;
            _jsRunner = jsRunner;
            _fileIO = fileIo;
            _webView = webv;

            
            // load events
            _webView.LoadCompleted += WebView_LoadCompleted;
            _webView.Closed += WebView_Closed;
            _webView.LoadFailed += WebView_LoadFailed;

            // event from IJsRunnner
            _webView.ScriptCallDone += WebView_ScriptCallDone;

            // remote console.logs
            _webView.ConsoleMessage += WebView_ConsoleMessage;

            // disable right click
            _webView.BeforeContextMenu += WebView_BeforeContextMenu;

            // message listener
            _webView.JSExtInvoke += WebView_JSExtInvoke;

            // prevent 401 errors for unauthenticated media
            _webView.NeedCredentials += WebView_NeedCredentials;

            // allow child windows to be embedded
            _webView.NewWindow += WebView_NewWindow;

            Runtime.AllowProprietaryMediaFormats();
            // Debug mode picks a fixed remote debugging port and adds the renderer accessibility
            // switch; both modes pass the autoplay switch so media can start without a user
            // gesture.
            Runtime.DefaultEngineOptions.RemoteDebugPort = enableDebugMode ? 1234 : 0;

            // required for html2canvas photo generation for certificates
            Runtime.DefaultEngineOptions.DisableGPU = true;
            
            Runtime.DefaultEngineOptions.ExtraCommandLineArgs = enableDebugMode
                ? "--force-renderer-accessibility --autoplay-policy=no-user-gesture-required"
                : "--autoplay-policy=no-user-gesture-required";
        }

        /// <summary>
        /// Registers the templates folder (only the first call's path takes effect), loads the
        /// player index page from it and waits for the load before raising IndexPageLoadedEvent.
        /// </summary>
        public void LoadSitePage(string templatesPath)
        {
            SetTemplatesHandler(templatesPath);
            _webView.LoadUrlAndWait(_templatesUrl + "PlayerIndex.html");
            IndexPageLoadedEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Queued through InvokeQueueScript on the controller object; the return value is whatever
        /// the runner gives back.
        /// </summary>
        public object StartCourse()
        {
            return _jsRunner.InvokeQueueScript(ControllerCommands.startCourse.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        /// <param name="locale">Locale ISO keys are currently the only way to properly load the course</param>
        /// <param name="videoCaptions">Enforces spoken captions on embedded videos</param>
        /// <param name="isCreator">Optional flag when in Creator mode</param>
        /// <param name="previewer">Optional flag when in Previewer mode</param>
        /// <param name="primaryCourseVersion">Optional parameter to re-parse course when mismatch between Player cache version and configVersion</param>
        /// <param name="subtitleCourseVersion">Optional parameter to re-parse course when mismatch between Player cache version and configVersion</param>
        public void LoadCourse(string locale,
            string templatesPath,
            string courseBasePath,
            string manifestPath,
            string courseData = null,
            InteractionContexts playMode = InteractionContexts.GBT,
            int passingPercentage = 100,
            ActivityBarContexts activityBarUserFormat = ActivityBarContexts.remote_names,
            bool showSkip = false,
            bool debugMode = false,
            string uiLocale = "en-US",
            
            string videoUrl = null,
            
            bool? videoCaptions = false,
            int? remediationCount = 2,
            bool? gameShowEnabled = true,
            bool? remediationPrevention = true,
            bool? audienceResponse = true,
            bool? audienceResponseAutoClose = false,
            int? audienceResponseAutoCloseInterval = 8,
            string subLocale = null,
            bool isCreator = false,
            bool isPlaybook = false,
            bool previewer = false,
            string primaryCourseVersion = null,
            string subtitleCourseVersion = null,
            string localFontPath = null)
        {
            // All four paths are required; an empty string is rejected the same as null, with
            // ArgumentNullException.
            if (string.IsNullOrEmpty(locale))
                throw new ArgumentNullException(nameof(locale));

            if (string.IsNullOrEmpty(templatesPath))
                throw new ArgumentNullException(nameof(templatesPath));

            if (string.IsNullOrEmpty(courseBasePath))
                throw new ArgumentNullException(nameof(courseBasePath));

            if (string.IsNullOrEmpty(manifestPath))
                throw new ArgumentNullException(nameof(manifestPath));

            // The templates handler keeps its first path, while the course handler is replaced so
            // each load serves the given folder. A font handler is registered only when a font
            // path is given, and LocalFontPath below follows the same test.
            SetTemplatesHandler(templatesPath);
            if (!string.IsNullOrWhiteSpace(localFontPath))
                SetLocalFontHandler(localFontPath);
            SetCourseHandler(courseBasePath);
            
            // The subtitle handler serves the same course folder under a second URL prefix, so the
            // page can request the subtitle locale's files separately.
            if (!string.IsNullOrEmpty(subLocale))
            {
                _courseSubUrl = BaseUrl + "courseSub/";
                SetCourseSubHandler(courseBasePath);
            }

            // Collects every setting the page's loadCourse receives; the course data fields stay
            // empty until LoadCourseJs fills them.
            _courseArgs = new StartCourseArgsModel
            {
                TemplatesUrl = _templatesUrl,
                CourseBaseUrl = _courseUrl,
                CourseBaseSubUrl = _courseSubUrl,
                ManifestUrl = manifestPath,
                PlayMode = playMode.ToString(),
                VideoUrl = videoUrl,
                RemediationCount = remediationCount,
                GameShowEnabled = gameShowEnabled,
                RemediationPrevention = remediationPrevention,
                Locale = locale,
                UiLocale = uiLocale,
                PassingPercentage = passingPercentage,
                ActivityBarUserFormat = activityBarUserFormat.ToString(),
                AudienceResponse = audienceResponse,
                AudienceResponseAutoClose = audienceResponseAutoClose,
                AudienceResponseAutoCloseInterval = audienceResponseAutoCloseInterval,
                ShowSkip = showSkip,
                DebugMode = debugMode,
                VideoCaptions = videoCaptions,
                Previewer = previewer,
                PrimaryCourseVersion = primaryCourseVersion,
                SubtitleCourseVersion = subtitleCourseVersion,
                LocalFontPath = string.IsNullOrWhiteSpace(localFontPath) ? null : _fontsUrl,
                SubLocale = subLocale
            };

            // preload only course data already in memory: course was parsed or has been loaded and course data
            if (courseData != null && subLocale == null)
            {
                // With data supplied and no subtitle locale, nothing is read or parsed and
                // _courseBasePath keeps its previous value.
                LoadCourseJs(courseData, null);
                return;
            }

            // With a subtitle locale, supplied data is used only for playbooks, and only as
            // primary data; in other cases it is ignored and the course is read or parsed from
            // disk as if no data were given.
            if (courseData != null && subLocale != null && isPlaybook)
            {
                LoadCourseJs(courseData, null);
                return;
            }

            // Must be set before GetCourseData, because every config.json read and the later write
            // after a parse combine paths with it.
            _courseBasePath = courseBasePath;

            // course data wasn't set, so check local storage and parse
            // check first to see if config.json file exists under courseBasePath
            // if so, and version has NOT changed, load course from that physical location
            // otherwise, create course and save into file system and load from there

            GetCourseData(locale, subLocale, _courseUrl, isCreator, isPlaybook);
        }

        /// <summary>
        /// Builds a one-slide course in memory and loads it through LoadCourse, using templatesPath
        /// as both the templates and the course folder. Because data is supplied and no subtitle
        /// locale is given, the course goes straight to the page, so its timestamp Version is never
        /// passed to ParserCheck.
        /// </summary>
        public void LoadCompanySpecific(string courseName,
            string locale,
            string id,
            string templatesPath,
            string manifestPath,
            string uiLocale,
            InteractionContexts playMode = InteractionContexts.GBT,
            int passingPercentage = 100,
            ActivityBarContexts activityBarUserFormat = ActivityBarContexts.remote_names,
            bool showSkip = false,
            bool debugMode = false, 
            string localFontPath = null
        )
        {
            // The same id serves as slide id, template data id, question group id, question id
            // and, below, course code.
            var slide = new SlideModel
            {
                Id = id,
                Template = "CompanySpecificV1",
                ShowIntro = false,
                TemplateData = new CompanySpecificModel
                {
                    Id = id, Text = courseName, HideNav = false,
                    QuestionData = new QuestionData
                    {
                        QuestionGroupId = id,
                        QuestionId = id
                    }
                }
            };

            var group = new GroupModel { Slides = [slide] };

            var data = new CourseDataModel
            {
                Name = courseName,
                Code = id,
                Version = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture),
                Locale = locale,
                Groups = [group]
            };

            // Positional arguments stop at uiLocale; the named localFontPath leaves every option
            // in between at its default, including subLocale as null.
            LoadCourse(
                locale,
                templatesPath,
                templatesPath,
                manifestPath,
                JsonHelpers.Serialize(data),
                playMode,
                passingPercentage,
                activityBarUserFormat,
                showSkip,
                debugMode,
                uiLocale,
                localFontPath: localFontPath
            );
        }

        /// <summary>
        /// The target slide goes to the controller's playCourse as a single JSON string; the
        /// overload below sends no arguments.
        /// </summary>
        public object PlayCourse(SlideTargetModel slideTarget)
        {
            var args = new object[1];
            args[0] = JsonHelpers.Serialize(slideTarget);
            return _jsRunner.InvokeJs(ControllerCommands.playCourse.ToString(),
                args,
                nameof(ControllerCommands.controller));
        }

        public object PlayCourse()
        {
            return _jsRunner.InvokeJs(ControllerCommands.playCourse.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        /// <summary>
        /// Unpause is queued with InvokeQueueScript like StartCourse, while PlayCourse, PauseCourse
        /// and StopCourse use InvokeJs.
        /// </summary>
        public object UnPauseCourse()
        {
            return _jsRunner.InvokeQueueScript(ControllerCommands.unPauseCourse.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        public object PauseCourse()
        {
            return _jsRunner.InvokeJs(ControllerCommands.pauseCourse.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        public object StopCourse()
        {
            return _jsRunner.InvokeJs(ControllerCommands.stopCourse.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        /// <summary>
        /// The page's answer is cast to string, so a result of any other type throws
        /// InvalidCastException; GetStateFromString maps the text to the enum.
        /// </summary>
        public CourseStateModel.CourseState GetCurrentCourseState()
        {
            string state = (string)_jsRunner.InvokeJs(ControllerCommands.getCurrentCourseState.ToString(),
                null,
                nameof(ControllerCommands.controller));
            return CourseStateModel.GetStateFromString(state);
        }

        /// <summary>
        /// userId, firstName and lastName must be non-empty, while remoteId is passed unchecked and
        /// may be null. The page receives id, joined name, first name, last name and remote id in
        /// that order, for example "u1", "Ana Diaz", "Ana", "Diaz", then the remote id.
        /// </summary>
        public object AddUser(string userId, string firstName, string lastName, string remoteId)
        {
            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(firstName))
                throw new ArgumentNullException(nameof(firstName));

            if (string.IsNullOrEmpty(lastName))
                throw new ArgumentNullException(nameof(lastName));
            var name = buildName(firstName, lastName);
            var args = new object[5];
            args[0] = userId;
            args[1] = name;
            args[2] = firstName;
            args[3] = lastName;
            args[4] = remoteId;
            return _jsRunner.InvokeQueueScript(ControllerCommands.addUser.ToString(), args,
                nameof(ControllerCommands.controller));
        }

        /// <summary>
        /// Reference point for the millisecond timestamps that AddRemoteAnswer sends.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Only userId and answer are checked; batteryLevel is passed along unchanged and may be
        /// null.
        /// </summary>
        public object AddRemoteAnswer(string userId, string answer, DateTime responseTime, string batteryLevel)
        {
            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            if (string.IsNullOrEmpty(answer))
                throw new ArgumentNullException(nameof(answer));

            var args = new object[4];
            args[0] = userId;
            args[1] = answer;
            // The time is sent as milliseconds since the Unix epoch, like JavaScript Date values.
            // For example, 1970-01-01 00:00:01 UTC gives 1000. A local time is taken to UTC first.
            args[2] = (responseTime.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
            args[3] = batteryLevel;
            return _jsRunner.InvokeQueueScript(ControllerCommands.addUserAnswer.ToString(), args,
                nameof(ControllerCommands.controller));
        }

        /// <summary>
        /// The properties object travels as a JSON string in the second argument.
        /// </summary>
        public object UpdateUser(string userId, UserPropertiesModel properties)
        {
            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));

            var args = new object[2];
            args[0] = userId;
            args[1] = JsonHelpers.Serialize(properties);
            return _jsRunner.InvokeQueueScript(ControllerCommands.updateUser.ToString(), args,
                nameof(ControllerCommands.controller));
        }

        public object InteractionCollectionComplete()
        {
            return _jsRunner.InvokeQueueScript(ControllerCommands.interactionCollectionComplete.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        public object GetCurrentInteraction()
        {
            return _jsRunner.InvokeQueueScript(ControllerCommands.getCurrentInteraction.ToString(),
                null,
                nameof(ControllerCommands.controller));
        }

        /// <summary>
        /// Sent to the PlayerController object; the answer arrives later as a parserPlayerVersions
        /// message, which stores the parser version that ParserCheck needs.
        /// </summary>
        public void GetParserPlayerVersions()
        {
            _jsRunner.InvokeQueueScript(ControllerCommands.getCourseParserPlayerVersions.ToString(),
                null,
                nameof(ControllerCommands.PlayerController));
        }

        /// <summary>
        /// Finishes a parse that GetCourseData requested: the parsed JSON is cached as config.json
        /// for each locale, so a later load with matching versions can skip parsing, and then
        /// loaded. The subtitle file is written only when subtitle data came back.
        /// </summary>
        private void HandleParsedCourse(string courseData, string courseSubData, string locale, string subLocale)
        {
            _fileIO.Write(GetConfigJsonPath(locale), courseData);

            if (courseSubData != null) _fileIO.Write(GetConfigJsonPath(subLocale), courseSubData);

            LoadCourseJs(courseData, courseSubData);
        }

        /// <summary>
        /// For playbooks nothing is read from disk and LoadCourseJs receives null data.
        /// </summary>
        private void GetCourseData(string locale, string subLocale, string courseUrl, bool isCreator, bool isPlaybook)
        {
            string courseSubData = null;
            string courseData = null;

            if (!isPlaybook)
            {
                if (subLocale != null)
                    courseSubData = _fileIO.Read(GetConfigJsonPath(subLocale));

                courseData = _fileIO.Read(GetConfigJsonPath(locale));

                // && binds tighter than ||, so this is true when the primary file is missing, when
                // a subtitle locale is set but its file is missing, or when any present file fails
                // ParserCheck. For example, with both files present and only the subtitle version
                // changed, the second ParserCheck returns true.
                var needReParse = courseData == null || subLocale != null && courseSubData == null ||
                                  (courseSubData != null
                                      ? ParserCheck(courseData, _courseArgs.PrimaryCourseVersion) ||
                                        ParserCheck(courseSubData, _courseArgs.SubtitleCourseVersion)
                                      : ParserCheck(courseData, _courseArgs.PrimaryCourseVersion));

                // Nothing is loaded here; the page replies later with a parsedCourse message that
                // WebView_JSExtInvoke passes to HandleParsedCourse.
                if (needReParse)
                {
                    var args = new object[] { courseUrl, locale, subLocale, isCreator };
                    _jsRunner.InvokeQueueScript(ControllerCommands.parseCourse.ToString(), args,
                        nameof(ControllerCommands.PlayerController));
                    return;
                }
            }

            LoadCourseJs(courseData, courseSubData);
        }

        /// <summary>
        /// Returns true when the cached data must be reparsed: no data, no parser version inside
        /// it, no parser version reported yet by the page, a parser version mismatch, or a course
        /// version that differs from the expected one.
        /// </summary>
        public bool ParserCheck(string courseData, string versionFromConfigXml)
        {
            try
            {
                if (courseData == null) return true;

                var deserialized = JsonHelpers.Deserialize<CourseDataModel>(courseData) as CourseDataModel;
                if (string.IsNullOrWhiteSpace(deserialized?.CourseParserVersion)) return true;

                if (_CP_ParserVersion == null) return true;

                // Compare Parser Versions, which must match or we reParse
                var cpVersionFromData = new Version(deserialized.CourseParserVersion);
                var cpVersionFromApi = new Version(_CP_ParserVersion);
                // Versions compare as System.Version values, so "1.2" and "1.2.0" count as
                // different, because the missing third part of "1.2" is undefined, not zero.
                if (cpVersionFromData.CompareTo(cpVersionFromApi) != 0)
                    return true;

                // Course Versions must match or we reParse
                var courseVersionFromCourseData = new Version(deserialized.Version);
                // A null or malformed version string makes the Version constructor throw, and the
                // catch below turns that into a reparse.
                var configVersionFromManifest = new Version(versionFromConfigXml);

                if (configVersionFromManifest.CompareTo(courseVersionFromCourseData) != 0)
                    return true;

                return false;
            }
            catch (Exception)
            {
                // if er, must reparse
                return true;
            }
        }

        /// <summary>
        /// Overwrites the data fields on the shared arguments, so the page gets the data of the
        /// latest call; despite their names, these fields carry the JSON text itself. The call goes
        /// to the localController object.
        /// </summary>
        private void LoadCourseJs(string courseData, string courseSubData)
        {
            _courseArgs.CourseDataUrl = courseData;
            _courseArgs.CourseDataSubUrl = courseSubData;

            _jsRunner.InvokeQueueScript(ControllerCommands.loadCourse.ToString(),
                _courseArgs.GetArgsObject(),
                nameof(ControllerCommands.localController));
        }

        /// <summary>
        /// A locale gives a per-locale file, for example "en-US" gives
        /// courseBasePath/locale/en-US/xml/config.json; null gives config.json directly under
        /// courseBasePath.
        /// </summary>
        private string GetConfigJsonPath(string locale)
        {
            if (locale != null)
                return Path.Combine(_courseBasePath, "locale", locale, "xml", "config.json");
            return Path.Combine(_courseBasePath, "config.json");
        }

        /// <summary>
        /// Registers once per instance; later calls with another path keep serving the first
        /// folder.
        /// </summary>
        private void SetTemplatesHandler(string templatesPath)
        {
            if (_templatesHandler != null) return;

            // max file size set to 10gb since this handler only serves files locally 
            _templatesHandler = new LocalHandler(_templatesUrl, templatesPath, int.MaxValue, 10240);
            _webView.RegisterResourceHandler(_templatesHandler);
        }

        /// <summary>
        /// Registered once per instance like the templates handler, so the first font folder stays
        /// in use.
        /// </summary>
        private void SetLocalFontHandler(string localFontPath)
        {
            if (_localFontHandler != null) return;

            // max file size set to 10gb since this handler only serves files locally 
            _localFontHandler = new LocalHandler(_fontsUrl, localFontPath, int.MaxValue, 10240);
            _webView.RegisterResourceHandler(_localFontHandler);
        }

        /// <summary>
        /// Unregisters the previous course handler first, so only one handler answers the course
        /// prefix and the new folder replaces the old one.
        /// </summary>
        private void SetCourseHandler(string coursePath)
        {
            if (_courseHandler != null)
            {
                _webView.UnregisterResourceHandler(_courseHandler);
            }

            // max file size set to 10gb since this handler only serves files locally 
            _courseHandler = new LocalHandler(_courseUrl, coursePath, int.MaxValue, 10240);
            _webView.RegisterResourceHandler(_courseHandler);
        }

        /// <summary>
        /// Serves the same folder as the main course handler; it must run after _courseSubUrl is
        /// assigned, since the handler is built with that prefix.
        /// </summary>
        private void SetCourseSubHandler(string coursePath)
        {
            if (_courseSubHandler != null)
            {
                _webView.UnregisterResourceHandler(_courseSubHandler);
            }

            // max file size set to 10gb since this handler only serves files locally 
            _courseSubHandler = new LocalHandler(_courseSubUrl, coursePath, int.MaxValue, 10240);
            _webView.RegisterResourceHandler(_courseSubHandler);
        }

        private string buildName(string firstName, string lastName)
        {
            return firstName + " " + lastName;
        }

        /// <summary>
        /// An argument that isn't NewWindowEventArgs is forwarded as null.
        /// </summary>
        private void WebView_NewWindow(object sender, EventArgs e)
        {
            NewWindowEvent?.Invoke(sender, e as NewWindowEventArgs);
        }

        // fires when window is closed, no matter the method
        private void WebView_Closed(object sender, EventArgs e)
        {
            ClosedEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Subscribed to the static runtime event, so every live instance raises its own
        /// WorkerProcessFailedEvent with the runtime's exception.
        /// </summary>
        private void WebView_RuntimeException(object sender, EO.Base.ExceptionEventArgs e)
        {
            WorkerProcessFailedEvent?.Invoke(sender, new WorkerProcessFailedEventArgsModel { Exception = e.ErrorException });
        }

        private void WebView_CrashDataAvailable(object sender, EO.Base.CrashDataEventArgs e)
        {
            CrashReportEvent?.Invoke(sender, new CrashReportEventArgsModel { Data = e.a() });
        }

        /// <summary>
        /// Each of these forwarders wraps the raw EventArgs in its matching typed wrapper; the
        /// mock-events constructor routes to the same handlers.
        /// </summary>
        private void WebView_LoadCompleted(object sender, EventArgs eventArgs)
        {
            LoadCompletedEvent?.Invoke(sender, new LoadCompletedEventArgsType(eventArgs));
        }

        // only fires once when initially trying to load .html page
        private void WebView_LoadFailed(object sender, EventArgs eventArgs)
        {
            LoadFailedEvent?.Invoke(sender, new LoadFailedEventArgsType(eventArgs));
        }

        private void WebView_ScriptCallDone(object sender, EventArgs eventArgs)
        {
            ScriptCallDoneEvent?.Invoke(sender, new ScriptCallDoneEventArgsType(eventArgs));
        }

        private void WebView_ConsoleMessage(object sender, EventArgs eventArgs)
        {
            ConsoleLogEvent?.Invoke(sender, new ConsoleMessageEventArgsType(eventArgs));
        }

        /// <summary>
        /// The cast throws if another argument type arrives; clearing the items leaves the context
        /// menu empty.
        /// </summary>
        private void WebView_BeforeContextMenu(object sender, EventArgs eventArgs)
        {
            ((BeforeContextMenuEventArgs)eventArgs).Menu.Items.Clear();
        }

        /// <summary>
        /// Entry point for every message the page sends; table-listed state events are raised
        /// first, then the switch handles the remaining names.
        /// </summary>
        private void WebView_JSExtInvoke(object sender, EventArgs eventArgs)
        {
            var args = new JsExtInvokeArgsType(eventArgs);

            // A function name that isn't a ControllerEvents member throws here, before any event
            // is raised.
            if (!Enum.TryParse(args.FunctionName, out ControllerEvents courseEvent))
                throw new ArgumentException("An invalid state was dispatched from CoursePlayer");

            // The handler table is built on each message from the page, so it holds the delegates
            // subscribed at that moment.
            _eventPairs = CreateEventPairs();

            // broadcast event for matching CourseState
            if (_eventPairs.ContainsKey(courseEvent)) _eventPairs[courseEvent]?.Invoke(this, MakeCourseStateEventArgs(args.Arguments));

            // Names in the state table match no case here. The table call above uses a
            // null-conditional Invoke, so MakeCourseStateEventArgs runs only when that event has
            // subscribers. Each case reads fixed indices: slideChanged needs at least three
            // arguments, parsedCourse four and parserPlayerVersions two.
            switch (courseEvent)
            {
                case ControllerEvents.courseState:
                    CourseStateEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.slideChanged:
                    // Only the third argument, the template name, is used.
                    SlideChangedEvent?.Invoke(this, MakeSlideChangedEventArgs(args.Arguments[2]));
                    break;
                case ControllerEvents.controllerLoaded:
                    ControllerLoadedEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.parsedCourse:
                    // The arguments are primary data, subtitle data, locale and subtitle locale,
                    // the order in which HandleParsedCourse writes them.
                    HandleParsedCourse(args.Arguments[0] as string, args.Arguments[1] as string,
                        args.Arguments[2] as string, args.Arguments[3] as string);
                    break;
                case ControllerEvents.parserPlayerVersions:
                    // Stored before subscribers are told, so a LoadCourse started from
                    // ParserVersionsCheckedEvent already sees the version in ParserCheck.
                    _CP_ParserVersion = args.Arguments[0] as string;
                    _CP_Version = args.Arguments[1] as string;
                    ParserVersionsCheckedEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.userEnrolled:
                    UserEnrolledEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.courseStarted:
                    CourseStartedEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.userUpdated:
                    UserUpdatedEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.userAnswered:
                    UserAnsweredEvent?.Invoke(this, args.Arguments);
                    break;
                case ControllerEvents.allAnswered:
                    AllAnsweredEvent?.Invoke(this, args.Arguments);
                    break;
            }
        }

        /// <summary>
        /// Continues every credential request at once; an argument of another type is ignored by
        /// the null-conditional.
        /// </summary>
        private void WebView_NeedCredentials(object sender, EventArgs e)
        {
            (e as NeedCredentialsEventArgs)?.Continue("", "");
        }

        /// <summary>
        /// Lists twelve state names, two under different names: asking raises
        /// GetInteractionResponsesEvent and error raises CoursePlaybackFailedEvent. Names not
        /// listed, such as courseState or slideChanged, are left to the switch in
        /// WebView_JSExtInvoke.
        /// </summary>
        private Dictionary<ControllerEvents, CourseStateEventHandler> CreateEventPairs()
        {
            return new Dictionary<ControllerEvents, CourseStateEventHandler>
            {
                { ControllerEvents.playing, CoursePlayingEvent },
                { ControllerEvents.asking, GetInteractionResponsesEvent },
                { ControllerEvents.paused, CoursePausedEvent },
                { ControllerEvents.stopped, CourseStoppedEvent },
                { ControllerEvents.complete, CourseCompleteEvent },
                { ControllerEvents.preparingQuestion, PrepareQuestionEvent },
                { ControllerEvents.preparingGame, PrepareGameEvent },
                { ControllerEvents.graded, InteractionGradedEvent },
                { ControllerEvents.questionComplete, QuestionGroupCompleteEvent },
                { ControllerEvents.error, CoursePlaybackFailedEvent },
                { ControllerEvents.skipped, CourseSkippedEvent },
                { ControllerEvents.manageRemotesRequested, ManageRemotesRequestedEvent }
            };
        }

        /// <summary>
        /// Matching ignores case and tests "question" before "game", so "QuestionGameV1" is a
        /// Question slide, "GameShowV1" a Game slide and anything else Other. A non-string template
        /// throws InvalidCastException and a null one throws on ToLower.
        /// </summary>
        private SlideChangedEventArgsModel MakeSlideChangedEventArgs(object template)
        {
            SlideType _slideType;
            var name = (string)template;
            if (name.ToLower().Contains("question"))
                _slideType = SlideType.Question;
            else if (name.ToLower().Contains("game"))
                _slideType = SlideType.Game;
            else
                _slideType = SlideType.Other;

            var args = new SlideChangedEventArgsModel { SlideType = _slideType };
            return args;
        }

        /// <summary>
        /// Needs at least two arguments, the slide target JSON and the course report JSON, each
        /// kept both parsed and as text; a third, when present, is the template name. With null or
        /// fewer arguments, subscribers get an empty model.
        /// </summary>
        private CourseStateEventArgsModel MakeCourseStateEventArgs(object[] args)
        {
            if (args != null && args.Length > 1)
            {
                var args2 = new CourseStateEventArgsModel
                {
                    SlideTarget = (SlideTargetModel)JsonHelpers.Deserialize<SlideTargetModel>((string)args[0]),
                    SlideTargetJson = (string)args[0],
                    CourseReport = (CourseReportModel)JsonHelpers.Deserialize<CourseReportModel>((string)args[1]),
                    CourseReportJson = (string)args[1],
                    TemplateName = args.Length > 2 ? (string)args[2] : null
                };
                return args2;
            }

            return new CourseStateEventArgsModel();
        }
    }
}
