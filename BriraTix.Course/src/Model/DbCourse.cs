/*
 * Holds one course as a bindable object and writes the service's course catalogue to the local
 * store. Download state lives in backing fields whose setters raise property-change notifications,
 * while the catalogue details are plain auto-properties that PopulateFromEntity fills from a
 * stored Course. SaveToDb works in the other direction: it clears answers, questions, tests,
 * course files and courses, then builds Course entities, each with an optional CourseFile, and
 * adds them in one repository call. The repositories are used only by SaveToDb; PopulateFromEntity
 * reads from the entity passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using ICourseFile = BriraTix.Core.Interface.ICourseFile;

namespace BriraTix.Course.Model
{
    /// <summary>
    /// Bindable course model; the download status properties raise change notifications so the UI
    /// follows them.
    /// </summary>
    public class DbCourse : ObservableObject, IDbCourse
    {
        private readonly ICourseRepository _courseRepository;
        private readonly ITestRepository _testRepository;
        private readonly IAnswerRepository _answerRepository;
        private readonly IQuestionRepository _questionRepository;
        private readonly ICustomLogger _customLogger;

        private bool _fileDownloaded;
        private double _fileDownloadProgress;
        private bool _fileSelectedToDownload;
        private bool _isAutomaticDownload;
        private bool _isDownloadedWithUpdateAvailable;
        /// <summary>
        /// Starts as the string "Hidden", used as a visibility value.
        /// </summary>
        private string _completeImageVisible = "Hidden";
        private string _statusImage;
        private bool _isHidden;
        private bool _ExistingFileDownloadContinue;

        /// <summary>
        /// Like the other notifying setters here, this one raises its notification on every
        /// assignment, even when the value is unchanged; only FileDownloadProgress filters out
        /// repeated values.
        /// </summary>
        public bool IsDownloadedWithUpdateAvailable
        {
            get { return _isDownloadedWithUpdateAvailable; }
            set
            {
                _isDownloadedWithUpdateAvailable = value;
                RaisePropertyChanged("IsDownloadedWithUpdateAvailable");
            }
        }

        public bool IsAutomaticDownload
        {
            get { return _isAutomaticDownload; }
            set
            {
                _isAutomaticDownload = value;
                RaisePropertyChanged("IsAutomaticDownload");
            }
        }

        public bool FileSelectedToDownload
        {
            get { return _fileSelectedToDownload; }
            set
            {
                _fileSelectedToDownload = value;
                RaisePropertyChanged("FileSelectedToDownload");
            }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                _isHidden = value;
                RaisePropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// Plain auto-property: unlike the status properties around it, changing it raises no
        /// notification, so a bound view does not see the change.
        /// </summary>
        public bool FileIsDownloading { get; set; }

        public double FileDownloadProgress
        {
            get { return _fileDownloadProgress; }
            set
            {
                // Unchanged progress values raise no notification, which avoids flooding the UI
                // during downloads.
                if (value.Equals(_fileDownloadProgress)) return;
                _fileDownloadProgress = value;
                RaisePropertyChanged("FileDownloadProgress");
            }
        }

        public bool FileDownloaded
        {
            get { return _fileDownloaded; }
            set
            {
                _fileDownloaded = value;
                RaisePropertyChanged("FileDownloaded");
            }
        }

        public string StatusImage
        {
            // Falls back to "DOWNLOAD" on first read when no status has been set.
            get { return _statusImage ?? (_statusImage = "DOWNLOAD"); }
            set
            {
                _statusImage = value;
                RaisePropertyChanged("StatusImage");
            }
        }

        /// <summary>
        /// Raises its notification on each set; the value is a string, so visibility is assigned as
        /// text rather than as a bool.
        /// </summary>
        public string CompleteImageVisible
        {
            get { return _completeImageVisible; }
            set
            {
                _completeImageVisible = value;
                RaisePropertyChanged("CompleteImageVisible");
            }
        }

        public bool ExistingFileDownloadContinue
        {
            get { return _ExistingFileDownloadContinue; }
            set
            {
                _ExistingFileDownloadContinue = value;
                RaisePropertyChanged("ExistingFileDownloadContinue");
            }
        }

        /// <summary>
        /// From here on the course details are plain auto-properties without notifications, so
        /// changes made after an object is bound are not announced to the view.
        /// </summary>
        public string Type { get; set; }

        public string CourseID { get; set; }

        public string Name { get; set; }

        public string ParentName { get; set; }

        public string Category { get; set; }

        public string LocalizedCategory { get; set; }

        public string FileName { get; set; }

        public string Duration { get; set; }

        public string Locales { get; set; }

        public string LocaleName { get; set; }

        public string Url { get; set; }

        public string FileHash { get; set; }

        public double FileSize { get; set; }

        public string PassingPercentage { get; set; }

        public string ReleaseNotes { get; set; }

        public string Version { get; set; }

        public bool Enabled { get; set; }

        public string Description { get; set; }

        public string Competencies { get; set; }

        public DateTime FileUploadDate { get; set; }

        public string LaunchFile { get; set; }

        public DateTime FileRequestTimestamp { get; set; }

        /// <summary>
        /// Private, so the parent id copied by PopulateFromEntity can only be read inside this
        /// class.
        /// </summary>
        private long ParentId { get; set; }

        public string FileUpdateDateDisplay { get; set; }

        public bool ExcludeFromUpdateStatusFileCounts { get; set; }

        /// <summary>
        /// Takes the four repositories that SaveToDb clears and fills, and the logger it uses when
        /// that fails.
        /// </summary>
        public DbCourse(ICourseRepository courseRepository, ITestRepository testRepository, IAnswerRepository answerRepository, IQuestionRepository questionRepository, ICustomLogger customLogger)
        {
            _courseRepository = courseRepository;
            _testRepository = testRepository;
            _answerRepository = answerRepository;
            _questionRepository = questionRepository;
            _customLogger = customLogger;
        }

        /// <summary>
        /// Assumes CourseFiles and Parent are loaded; a course without either throws here.
        /// </summary>
        public void PopulateFromEntity(Alchemy.Player.Domain.Course c)
        {
            // Only these fields are copied; Category, LocalizedCategory, ParentName, Url,
            // FileHash, FileSize, the dates and the download-state properties keep whatever values
            // they already had.
            Type = c.Type;
            CourseID = c.CourseID;
            Name = c.Name;
            Duration = c.Duration;
            PassingPercentage = c.PassingPercentage;
            ReleaseNotes = c.ReleaseNotes;
            Version = c.Version;
            Locales = c.Locales;
            FileName = c.CourseFiles.Name;
            ParentId = c.Parent.ParentID;
            Description = c.Description;
            Competencies = c.Competencies;
            // Enabled is passed through Convert.ToBoolean, which throws if the stored value cannot
            // be converted.
            Enabled = Convert.ToBoolean(c.Enabled);
        }

        /// <summary>
        /// Replaces every course together with its files and all evaluations, because tests,
        /// questions and answers belong to courses.
        /// </summary>
        public void SaveToDb(IEnumerable<Alchemy.RestApi.Interfaces.ICourse> coursesFromRestApi)
        {
            try
            {
                // Deletion goes answers, questions, tests, files, courses so that no child row is
                // left pointing at a removed parent.
                _answerRepository.DeleteAll();
                _questionRepository.DeleteAll();
                _testRepository.DeleteAll();
                _courseRepository.DeleteAllCourseFiles();
                _courseRepository.DeleteAllCourses();
               
                var courseList = new List<Alchemy.Player.Domain.Course>();

                // Numeric values such as estimated duration and passing percent are stored as text
                // via ToString. Category is the name of the first category of the course's parent,
                // so a parent listing A and then B gives A. With no categories, or a first
                // category without a name, it falls back to "Company Specific". company_specific
                // is stored as an integer through Convert.ToInt32.
                foreach (var course in coursesFromRestApi)
                {
                    // Competencies comes from the service's description and Description from its
                    // intro.
                    var s = new Alchemy.Player.Domain.Course
                    {
                        Type = course.type,
                        CourseID = course.code,
                        Name = course.name,
                        Duration = course.estimated_duration.ToString(),
                        Locales = course.locale,
                        PassingPercentage = course.passing_percent.ToString(),
                        Version = course.version,
                        Category = course.parent.categories.FirstOrDefault()?.name ?? "Company Specific",
                        IsCompanySpecific = Convert.ToInt32(course.company_specific),
                        ParentID = course.parent.id,
                        Competencies = course.description,
                        Description = course.intro
                    };

                    // Courses without media are saved with no file record.
                    if ( course.media != null)
                    {
                        // The file record is keyed by the course code. Size and upload date use
                        // null-conditional ToString, so missing values are stored as null instead
                        // of throwing.
                        s.CourseFiles = new Alchemy.Player.Domain.CourseFile
                        {
                           CourseID = course.code, 
                           Name = course.media.name,
                           Hash = course.media.hash,
                           Size = course.media.size?.ToString(),
                           UploadDate = course.media.upload_date?.ToString(),
                           LaunchFile = course.media.launch_file,
                           Url = course.media.url,
                           Type = course.media.type 
                        };
                    }

                    courseList.Add(s);
                }
                // Everything is added in one call after the loop, so an exception while building
                // the list saves no courses even though the old ones are already deleted.
                _courseRepository.AddCoursesIncludeFiles(courseList);
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown with a bare throw, so callers see the
                // original stack trace; by this point the deletions above may already have run.
                _customLogger.LogException(ex);
                throw;
            }
        }
    }
}
