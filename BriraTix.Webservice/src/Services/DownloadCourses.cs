/*
 * Refreshes the course catalogue from the REST server. GetCourses checks connectivity and signs
 * in. It then fetches parent courses, courses, categories, tests, evaluations and learning plans,
 * and writes them to the database only once every fetch has succeeded. Next,
 * UpdateCoursesToDownload reconciles the download records with the files on disk and rebuilds the
 * shared download list. ReloadCourses re-registers the courses and reloads the menus. Two static
 * flags tell other code that a course-list download or database write is in progress.
 * StopDownloads and IsDownloadingCourses act on the same download list through its
 * FileSelectedToDownload and FileDownloaded flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Interface;
using BriraTix.Course.Model;
using RestSharp;
using Domain = Alchemy.Player.Domain;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Downloads the course list of the worksite (parent courses, courses with their files,
    /// categories, tests, evaluations and learning plans) into the database, rebuilds the list of
    /// downloadable course files with what is already on disk, and reloads the course menus.
    /// </summary>
    public class DownloadCourses : IDownloadCourses
    {
        /// <summary>
        /// Status image keys put on download-list entries: DOWNLOAD for a file not yet on disk,
        /// COMPLETE for one whose recorded file matches the server's.
        /// </summary>
        private const string DownloadImage = "DOWNLOAD";
        private const string DownloadSuccessImage = "COMPLETE";
        private readonly ILibraryMenu _libraryMenu;
        private readonly IMessages _messages;
        private readonly ISimpleSoap _ws;
        private readonly IPlaybookCourseRegistrar _playbookCourseRegistrar;
        private readonly ICreatorCourseRegistrar _creatorCourseRegistrar;
        private readonly IAlchemyCourseRegistrar _alchemyCourseRegistrar;
        private readonly IMenuTreeBuilding _menuTreeBuilding;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IDbParent _dbParent;
        private readonly IDbCourse _dbCourse;
        private readonly IDbCategory _dbCategory;
        private readonly IDbTest _dbTest;
        private readonly IDbEvaluation _dbEvaluation;
        private readonly IDbLearningPlans _dbLearningPlans;
        private readonly IRestParentCourses _restParentCourses;
        private readonly IRestCourse _restCourse;
        private readonly IRestTest _restTest;
        private readonly IRestEvaluation _restEvaluation;
        private readonly IRestLearningPlans _restLearningPlans;
        private readonly IRestWorksite _restWorksite;
        private readonly IRestCategory _restCategory;
        private readonly IAuthenticate _authenticate;
        private readonly INetConnection _netConnection;
        private readonly ICourseRepository _courseRepository;
        /// <summary>
        /// The shared course list that the library menu loads and the menu trees are rebuilt from.
        /// </summary>
        private readonly ObservableCollection<IMenuCourseItem> _menuCourseList;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly IAlgorithms _algorithms;
        private readonly ICourseConfigsXML _courseConfigsXml;
        private readonly ITestRepository _testRepository;
        private readonly IQuestionRepository _questionRepository;
        private readonly IAnswerRepository _answerRepository;
        private readonly ITokenManager _tokenManager;
        private readonly IAutomaticCourseUpdates _automaticCourseUpdates;
        /// <summary>
        /// The shared list of downloadable course files. It is replaced entry by entry in
        /// UpdateCoursesToDownload, and StopDownloads and IsDownloadingCourses read its flags.
        /// </summary>
        private readonly ObservableCollection<IDbCourse> _coursesToDownload;
        private readonly ObservableCollection<IMenuCourseItem> _coursesEnrolledList;
        private readonly ObservableCollection<IDbUser> _usersEnrolledList;
        /// <summary>
        /// May be null. In that case the library menu is loaded on the calling thread instead of
        /// being sent to the UI thread.
        /// </summary>
        private readonly SynchronizationContext _uiContext;
        /// <summary>
        /// Static, so every instance in the process shares these two flags through the getters and
        /// setters below.
        /// </summary>
        private static bool _isDownloadingCourseList;
        private static bool _isWritingCourseListToDb;

        public DownloadCourses(ILibraryMenu libraryMenu, IMessages messages, ISimpleSoap ws,
            IPlaybookCourseRegistrar playbookCourseRegistrar, ICreatorCourseRegistrar creatorCourseRegistrar,
            IAlchemyCourseRegistrar alchemyCourseRegistrar, IMenuTreeBuilding menuTreeBuilding, ICustomLogger customLogger,
            IQuatetroConfig quatetroConfig, IDbParent dbParent, IDbCourse dbCourse, IDbCategory dbCategory, IDbTest dbTest,
            IDbEvaluation dbEvaluation, IDbLearningPlans dbLearningPlans, IRestParentCourses restParentCourses,
            IRestCourse restCourse, IRestTest restTest, IRestEvaluation restEvaluation, IRestLearningPlans restLearningPlans,
            IRestWorksite restWorksite, IRestCategory restCategory, IAuthenticate authenticate, INetConnection netConnection,
            ICourseRepository courseRepository, ObservableCollection<IMenuCourseItem> menuCourseList,
            IQuatetroRegistry quatetroRegistry, IAlgorithms algorithms, ICourseConfigsXML courseConfigsXml,
            ITestRepository testRepository, IQuestionRepository questionRepository, IAnswerRepository answerRepository,
            ITokenManager tokenManager, IAutomaticCourseUpdates automaticCourseUpdates,
            ObservableCollection<IDbCourse> coursesToDownload, ObservableCollection<IMenuCourseItem> coursesEnrolledList,
            ObservableCollection<IDbUser> usersEnrolledList, SynchronizationContext uiContext)
        {
            _libraryMenu = libraryMenu;
            _messages = messages;
            _ws = ws;
            _playbookCourseRegistrar = playbookCourseRegistrar;
            _creatorCourseRegistrar = creatorCourseRegistrar;
            _alchemyCourseRegistrar = alchemyCourseRegistrar;
            _menuTreeBuilding = menuTreeBuilding;
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _dbParent = dbParent;
            _dbCourse = dbCourse;
            _dbCategory = dbCategory;
            _dbTest = dbTest;
            _dbEvaluation = dbEvaluation;
            _dbLearningPlans = dbLearningPlans;
            _restParentCourses = restParentCourses;
            _restCourse = restCourse;
            _restTest = restTest;
            _restEvaluation = restEvaluation;
            _restLearningPlans = restLearningPlans;
            _restWorksite = restWorksite;
            _restCategory = restCategory;
            _authenticate = authenticate;
            _netConnection = netConnection;
            _courseRepository = courseRepository;
            _menuCourseList = menuCourseList;
            _quatetroRegistry = quatetroRegistry;
            _algorithms = algorithms;
            _courseConfigsXml = courseConfigsXml;
            _testRepository = testRepository;
            _questionRepository = questionRepository;
            _answerRepository = answerRepository;
            _tokenManager = tokenManager;
            _automaticCourseUpdates = automaticCourseUpdates;
            _coursesToDownload = coursesToDownload;
            _coursesEnrolledList = coursesEnrolledList;
            _usersEnrolledList = usersEnrolledList;
            _uiContext = uiContext;
        }

        public bool GetCourses()
        {
            BackgroundWorker noWorker = null;
            // Passes a null worker, so this overload reports no progress.
            return GetCourses(ref noWorker);
        }

        /// <summary>
        /// Nothing is written unless every list came from the server. Progress goes to the worker,
        /// when one is given, from 30 to 100.
        /// </summary>
        public bool GetCourses(ref BackgroundWorker backgroundWorker)
        {
            // All progress goes through this local copy; the caller's variable is never
            // reassigned.
            var worker = backgroundWorker;
            // Cleared in the outer finally, so the flag drops on every return path, including
            // failures and exceptions.
            SetIsDownloadingCourseList(true);
            try
            {
                worker?.ReportProgress(30, _messages.getMessage("DownloadingCourses"));
                // When offline, the config is marked disconnected and the call fails before any
                // sign-in is tried.
                if (!_netConnection.CheckNetConnectivity())
                {
                    _quatetroConfig.IsConnectedToInternet = false;
                    return Failed(worker, "no connection to " + _ws.Url);
                }

                var restClient = RestSignIn.CreateClient(_restCourse, _ws, _quatetroConfig);
                // signedIn tells whether this call opened a session. Only then is the session
                // logged out afterwards. With a null token, the method returns before that try
                // block.
                var token = RestSignIn.SignIn(_restCourse, restClient, _tokenManager, _authenticate, _quatetroConfig, out var signedIn);
                if (token == null)
                {
                    return Failed(worker, "could not sign in to the server");
                }

                try
                {
                    // A null worksite ID leaves the course, test, evaluation and learning-plan
                    // lists unlimited.
                    var worksiteId = GetWorksiteId(restClient, token);
                    // The lists are fetched one after another, and the first one that fails
                    // returns with its name logged. All database writes come later, so a failed
                    // fetch writes nothing. Progress goes 30 at the start, 40 after parent
                    // courses, 50 after courses and 60 once every list is in.
                    if (!_restParentCourses.GetParentCourses(restClient, token, out var parentCourses, out _, out _, out _))
                        return Failed(worker, "parent courses");
                    worker?.ReportProgress(40, "");
                    if (!_restCourse.GetCourses(restClient, token, worksiteId, out var courses, out _, out _, out _))
                        return Failed(worker, "courses");
                    worker?.ReportProgress(50, "");
                    if (!_restCategory.GetCategories(restClient, token, out var categories, out _, out _, out _))
                        return Failed(worker, "categories");
                    if (!_restTest.GetTests(restClient, token, worksiteId, out var tests, out _, out _, out _))
                        return Failed(worker, "tests");
                    if (!_restEvaluation.GetEvaluations(restClient, token, worksiteId, out var evaluations, out _, out _, out _))
                        return Failed(worker, "evaluations");
                    if (!_restLearningPlans.GetLearningPlans(restClient, token, worksiteId, out var learningPlans, out _, out _, out _))
                        return Failed(worker, "learning plans");
                    worker?.ReportProgress(60, _messages.getMessage("NumberOfCoursesFound") + courses.Count);

                    // Courses before their tests and evaluations: saving the courses clears them.
                    SetIsWritingCourseListToDb(true);
                    // The writing flag is cleared in finally, so a save that throws still lowers
                    // it before the outer catch reports the failure.
                    try
                    {
                        _dbParent.SaveToDb(parentCourses);
                        _dbCategory.SaveToDb(categories);
                        _dbCourse.SaveToDb(courses);
                        _dbTest.SaveToDb(tests);
                        _dbEvaluation.SaveToDb(evaluations);
                        _dbLearningPlans.SaveToDb(learningPlans, false);
                    }
                    finally
                    {
                        SetIsWritingCourseListToDb(false);
                    }

                    worker?.ReportProgress(80, "");
                    // Runs after the saves, so the download list is built from the same course
                    // list that was just stored.
                    UpdateCoursesToDownload(courses);
                    worker?.ReportProgress(90, "");
                    ReloadCourses();
                }
                finally
                {
                    // Logging out in finally ends the session even when a fetch fails or a save
                    // throws.
                    if (signedIn)
                    {
                        _restCourse.Logout(restClient, token, out _, out _, out _);
                    }
                }

                _customLogger.Log("QUATETRO tracker -- Download Courses complete. URL: " + _quatetroConfig.getConfigValue("//webservices//rest_url"), Category.Info, Priority.High);
                worker?.ReportProgress(100, _messages.getMessage("StatusOK"));
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged here, and Failed then logs the message again and reports
                // 100 with the problem text; the outer finally still clears the download flag.
                _customLogger.LogException(ex);
                return Failed(worker, ex.Message);
            }
            finally
            {
                SetIsDownloadingCourseList(false);
            }
        }

        /// <summary>
        /// True while course files are queued or downloading.
        /// </summary>
        public bool IsDownloadingCourses()
        {
            // Works on a copy of the list. An entry counts as in progress when it is queued but
            // not yet marked downloaded.
            return _coursesToDownload.ToList().Any(c => c.FileSelectedToDownload && !c.FileDownloaded);
        }

        /// <summary>
        /// Takes every queued, unfinished course file off the queue.
        /// </summary>
        public void StopDownloads()
        {
            // Only queued, unfinished entries are reset: they are taken off the queue, their
            // progress is set to 0 and the download image is shown again. Entries already
            // downloaded keep their state.
            foreach (var course in _coursesToDownload.ToList().Where(c => c.FileSelectedToDownload && !c.FileDownloaded))
            {
                course.FileSelectedToDownload = false;
                course.FileIsDownloading = false;
                course.FileDownloadProgress = 0;
                course.StatusImage = DownloadImage;
            }
        }

        public bool GetIsDownloadingCourseList() => _isDownloadingCourseList;

        public void SetIsDownloadingCourseList(bool value) => _isDownloadingCourseList = value;

        public bool GetIsWritingCourseListToDb() => _isWritingCourseListToDb;

        public void SetIsWritingCourseListToDb(bool value) => _isWritingCourseListToDb = value;

        private bool Failed(BackgroundWorker worker, string what)
        {
            // Always reports 100 so a progress display reaches its end. Because it always returns
            // false, callers can write return Failed(...).
            _customLogger.Log("QUATETRO tracker -- Download Courses failed: " + what, Category.Exception, Priority.High);
            worker?.ReportProgress(100, _messages.getMessage("StatusProblem") + "\n" + _messages.getMessage("DownloadFailed") + "\n");
            return false;
        }

        /// <summary>
        /// The configured worksite (//webservices//location) by name; null when it is not found,
        /// and the lists are then not limited to a worksite.
        /// </summary>
        private int? GetWorksiteId(IRestClient restClient, IAuthenticationToken token)
        {
            // An empty setting or a failed worksite lookup gives null rather than stopping the
            // download.
            var location = _quatetroConfig.getConfigValue("//webservices//location");
            if (string.IsNullOrEmpty(location)
                || !_restWorksite.GetWorksites(restClient, location, token, out var worksites, out _, out _, out _))
            {
                return null;
            }

            // The first worksite whose name equals the setting, ignoring case, is used; when none
            // matches, the result is null.
            return worksites?.FirstOrDefault(w => string.Equals(w.name, location, StringComparison.OrdinalIgnoreCase))?.id;
        }

        /// <summary>
        /// Records course files found on disk as downloaded and forgets downloaded ones that are
        /// gone, then lists every course file: downloaded when its file is the recorded one, with
        /// an update when another file was downloaded for it before. Entries still queued are kept
        /// as they are.
        /// </summary>
        private void UpdateCoursesToDownload(IEnumerable<ICourse> courses)
        {
            // Only courses that name a media file can be downloaded, so every later step works on
            // this subset.
            var withFiles = courses.Where(c => c.media != null && !string.IsNullOrEmpty(c.media.name)).ToList();
            var downloaded = _courseRepository.GetDownloadedCourses().ToList();

            var foundOnDisk = new List<Domain.Course>();
            foreach (var course in withFiles)
            {
                // A course with no download record whose content is already on disk gets a record.
                // Courses that are not "alchemy" are marked company-specific (1).
                if (downloaded.All(d => d.CourseID != course.code) && IsOnDisk(course.type, course.code, course.locale, course.media.name))
                {
                    foundOnDisk.Add(new Domain.Course
                    {
                        CourseID = course.code,
                        Type = course.type,
                        IsCompanySpecific = IsMediaFolderType(course.type) ? 1 : 0,
                        CourseFiles = new Domain.CourseFile { Name = course.media.name }
                    });
                }
            }

            if (foundOnDisk.Any())
            {
                _courseRepository.HandleExistingCourses(foundOnDisk);
            }

            // A recorded course counts as gone when its content is no longer on disk. The locale
            // comes from the server list. If the course has left that list, the locale is null, so
            // an "alchemy" course is treated as gone; for other kinds the locale is not used.
            var gone = downloaded.Where(d => !IsOnDisk(d.Type, d.CourseID, withFiles.FirstOrDefault(c => c.code == d.CourseID)?.locale, d.CourseFiles?.Name)).ToList();
            if (gone.Any())
            {
                _courseRepository.HandleDeletedCourses(gone);
            }

            // Read again after the two updates above, so the comparisons below see records just
            // added or removed.
            var recorded = _courseRepository.GetDownloadedCourses().ToDictionary(d => d.CourseID, d => d.CourseFiles?.Name);
            // Queued entries are looked up by course ID, so their objects, with their progress,
            // carry over unchanged.
            var queued = _coursesToDownload.ToList().Where(c => c.FileSelectedToDownload).ToDictionary(c => c.CourseID);
            var list = new List<IDbCourse>();
            foreach (var course in withFiles)
            {
                // A queued course keeps its existing entry. A queued course missing from the
                // server list gets no entry and so leaves the list.
                if (queued.TryGetValue(course.code, out var inQueue))
                {
                    list.Add(inQueue);
                    continue;
                }

                // Built from the server's course. Category falls back to "Company Specific" when
                // the parent has no category, and a missing media size becomes 0.
                var dbCourse = new DbCourse(_courseRepository, _testRepository, _answerRepository, _questionRepository, _customLogger)
                {
                    Type = course.type,
                    CourseID = course.code,
                    Name = course.name,
                    ParentName = course.parent?.name,
                    Category = course.parent?.categories?.FirstOrDefault()?.name ?? "Company Specific",
                    FileName = course.media.name,
                    Duration = course.estimated_duration.ToString(),
                    Locales = course.locale,
                    LocaleName = course.locale,
                    Url = course.media.url,
                    FileHash = course.media.hash,
                    FileSize = Convert.ToDouble(course.media.size ?? 0),
                    PassingPercentage = course.passing_percent.ToString(),
                    ReleaseNotes = course.release_notes,
                    Version = course.version,
                    Enabled = true,
                    Description = course.intro,
                    Competencies = course.description,
                    LaunchFile = course.media.launch_file
                };
                // Without an upload date from the server, both date fields keep their defaults.
                if (course.media.upload_date.HasValue)
                {
                    dbCourse.FileUploadDate = course.media.upload_date.Value;
                    dbCourse.FileUpdateDateDisplay = course.media.upload_date.Value.ToShortDateString();
                }

                if (recorded.TryGetValue(course.code, out var recordedFile))
                {
                    // File names are compared ignoring case. For example, a recorded
                    // "intro_v2.zip" against a server "intro_v2.zip" marks the course downloaded
                    // with progress 100 and the COMPLETE image. Against "intro_v3.zip" it only
                    // flags an available update.
                    if (string.Equals(recordedFile, course.media.name, StringComparison.OrdinalIgnoreCase))
                    {
                        dbCourse.FileDownloaded = true;
                        dbCourse.FileDownloadProgress = 100;
                        dbCourse.StatusImage = DownloadSuccessImage;
                        dbCourse.ExcludeFromUpdateStatusFileCounts = true;
                    }
                    else
                    {
                        dbCourse.IsDownloadedWithUpdateAvailable = true;
                    }
                }

                // A course with no record is added in its default, not-downloaded state.
                list.Add(dbCourse);
            }

            // The list is cleared and refilled in place rather than replaced, so every class
            // holding this shared collection sees the new entries.
            _coursesToDownload.Clear();
            foreach (var course in list)
            {
                _coursesToDownload.Add(course);
            }
        }

        /// <summary>
        /// Built-in ("alchemy") courses are unpacked into the module folder, named by the course ID
        /// up to its first '-', one xml_&lt;locale&gt; folder per locale; every other kind is kept
        /// as its file in the client media folder.
        /// </summary>
        private bool IsOnDisk(string type, string courseId, string locale, string fileName)
        {
            // Without a course ID or a file name, nothing can be found on disk.
            if (string.IsNullOrEmpty(courseId) || string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            if (!IsMediaFolderType(type))
            {
                // For example, course ID "ABC-12" with locale "en_US" checks for the folder
                // ABC\xml_en-US under the module location. An ID starting with '-' or containing
                // none is used whole, and a missing locale counts as not on disk.
                var dash = courseId.IndexOf('-');
                var folder = Path.Combine(_quatetroRegistry.ModuleLocation, dash > 0 ? courseId.Substring(0, dash) : courseId);
                return !string.IsNullOrEmpty(locale) && Directory.Exists(Path.Combine(folder, "xml_" + locale.Replace("_", "-")));
            }

            // Other kinds are found by file name alone in the client media folder; the course ID
            // and locale play no part here.
            return File.Exists(Path.Combine(_quatetroRegistry.ClientMediaLocation, fileName));
        }

        private static bool IsMediaFolderType(string type)
        {
            // Any type other than "alchemy", ignoring case, including null, is kept in the media
            // folder.
            return !string.Equals(type, "alchemy", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Registers the downloaded courses of each kind again, reloads the shared course list
        /// (which the library's learning-plan trees and the kiosk read, on the UI thread) and
        /// rebuilds the course menus from it.
        /// </summary>
        private void ReloadCourses()
        {
            // All course IDs in the repository go to each of the three registrars.
            var courseIds = _courseRepository.GetAllCourseIds().ToList();
            _playbookCourseRegistrar.UpdateCourseRegistrations(courseIds);
            _creatorCourseRegistrar.UpdateCourseRegistrations(courseIds);
            _alchemyCourseRegistrar.UpdateCourseRegistrations(courseIds);

            if (_uiContext == null)
            {
                _libraryMenu.LoadCourses(_menuCourseList);
            }
            else
            {
                // Send waits until the load has finished on the UI thread, so the menu trees
                // rebuilt next see the loaded list.
                _uiContext.Send(_ => _libraryMenu.LoadCourses(_menuCourseList), null);
            }

            // This runs on the calling thread, after the list has been loaded.
            _menuTreeBuilding.ReloadCourseMenuTrees(_menuCourseList);
        }
    }
}
