/*
 * Holds one course entry of the course menu as a bindable object: plain metadata properties plus
 * selection and status flags that raise PropertyChanged so bound views refresh. The locale
 * properties work together. LanguagesList supplies the course's locales and SelectedLocale picks
 * one. SubtitlesBasedOnVersion then derives the subtitle choices whose versions share the selected
 * locale's first two parts, and resets SelectedSubtitleLocale when that value drops out of the
 * list. The logger and localized messages come from the Prism container, so the container must be
 * set up before instances are built or these properties are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using Prism.Ioc;

namespace BriraTix.Course.Model
{
    public class MenuCourseItem : INotifyPropertyChanged, IMenuCourseItem
    {

        private readonly ICustomLogger _customLogger;
        private bool _courseEnabled;
        private bool _courseEnrolled;
        private bool _courseFiltered;
        private string _courseSvgIcon;
        private bool _courseTaken;
        private ObservableCollection<ICourseLocale> _languagesList;
        private bool _nextCourse;
        private int _progress;
        private string _selectedFbNum;
        private bool _isGameShowSelected;
        private string _selectedLocale;
        private bool? _selectedResponse;
        private string _selectedSubtitleLocale;
        private ObservableCollection<KeyValuePair<string,string>> _subtitlesBasedOnVersion;
        private ObservableCollection<KeyValuePair<string,string>> _subTitlesList;
        private string _dragDropTooltipText;
        private BitmapImage _dragDropImage;

        /// <summary>
        /// Starts as an empty list, so callers can add parent nodes without a null check.
        /// </summary>
        public List<object> ParentTreeNode { get; set; } = new List<object>();

        public MenuCourseItem()
        {
            // Locales and components start as empty ArrayLists and the filtered flag starts false,
            // so a new item counts as shown until filtering marks it.
            CourseLocales = new ArrayList();
            CourseComps = new ArrayList();
            CourseFeedbacks = new ObservableCollection<string>();
            CourseFiltered = false;
            // Resolved once at construction, so the Prism container must already be initialized;
            // the logger is used only when SubtitlesBasedOnVersion skips a locale.
            _customLogger = ContainerLocator.Container.Resolve<ICustomLogger>();
        }

        public string CourseId { get; set; }
        public string CourseName { get; set; }
        public string CourseEnrolledName { get; set; }
        public string CourseEval { get; set; }
        public string CourseLevel { get; set; }
        public string CourseTest { get; set; }
        public string CourseEvalUi { get; set; }
        public string CourseTestUi { get; set; }
        public string CourseType { get; set; }
        public string CourseReadingLevel { get; set; }
        public IDictionary<string, string> CourseDuration { get; set; }
        public string CourseDescription { get; set; }
        public string CoursePath { get; set; }
        public string CourseTopName { get; set; }
        public string CourseTopDescription { get; set; }
        public string CourseVersion { get; set; }
        public BitmapImage CourseIcon { get; set; }
        public string CourseIconUri { get; set; }
        public string ObservationName { get; set; }
        public int? Priority { get; set; }

        public string DragDropTooltipText
        {
            // Each read resolves the localized DragToReorder message again and stores it in the
            // backing field, so a value assigned through the setter is replaced on the next read.
            get => _dragDropTooltipText = ContainerLocator.Container.Resolve<IMessages>().getMessage("DragToReorder");
            set
            {
                _dragDropTooltipText = value;
                NotifyPropertyChanged("DragDropTooltipText");
            }
        }

        /// <summary>
        /// Builds the drag indicator image from a relative pack URI into the shell assembly;
        /// BeginInit and EndInit bracket the UriSource assignment so the image is initialized from
        /// it.
        /// </summary>
        private BitmapImage GetDragDropIcon()
        {
            var myBitmapImage = new BitmapImage();
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = new Uri("/BriraTix.Shell;component/Images/Icons-24/ic-drag-indicator-g.png", UriKind.Relative);
            myBitmapImage.EndInit();
            return myBitmapImage;
        }

        public BitmapImage DragDropImage
        {
            // The image is created on the first read and reused afterwards; assigning null makes
            // the next read build it again.
            get => _dragDropImage ?? (_dragDropImage = GetDragDropIcon());
            set
            {
                _dragDropImage = value;
                NotifyPropertyChanged("DragDropImage");
            }
        }

        public string CourseSvgIcon
        {
            // A null value reads as the MissingCourseIcon key, which is also stored, so clearing
            // the icon falls back to that key.
            get => _courseSvgIcon ?? (_courseSvgIcon = @"MissingCourseIcon");
            set
            {
                _courseSvgIcon = value;
                NotifyPropertyChanged("CourseSvgIcon");
            }
        }

        public IEnumerable CourseLocales { get; set; }

        public IEnumerable CourseComps { get; set; }

        public bool IsCourseResponseEnabled { get; set; }

        public ObservableCollection<ICourseLocale> LanguagesList 
        { 
            get => _languagesList;
            set
            {
                _languagesList = value;
                NotifyPropertyChanged("LanguagesList");
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> SubTitlesList 
        { 
            get => _subTitlesList;
            set
            {
                _subTitlesList = value;
                NotifyPropertyChanged("SubTitlesList");
            }
        }

        /// <summary>
        /// Gets the feedbacks associated with the course
        /// </summary>
        public ObservableCollection<string> CourseFeedbacks { get; set; }

        public string CourseDefaultLocale { get; set; }
        

        /// <summary>
        /// Gets and Sets the SelectedLocale; a null value keeps the current selection
        /// </summary>
        public string SelectedLocale
        {
            //Backing field
            get => _selectedLocale;
            set
            {
                // A null assignment leaves the locale unchanged, but both notifications still
                // fire; raising SubtitlesBasedOnVersion makes bound views re-read that list, which
                // is rebuilt for the current locale on every read.
                if (value != null)
                {
                    _selectedLocale = value;
                }
                NotifyPropertyChanged("SelectedLocale");
                NotifyPropertyChanged("SubtitlesBasedOnVersion");
            }
        }

        /// <summary>
        /// Gets and Sets the selected subtitle locale; a null value keeps the current selection
        /// </summary>
        public string SelectedSubtitleLocale
        {
            //Backing field
            get => _selectedSubtitleLocale;
            set
            {
                // Null is ignored as in SelectedLocale; SubtitlesBasedOnVersion sets this to
                // "none" when the current value has no entry in its list.
                if (value != null)
                {
                    _selectedSubtitleLocale = value;
                }
                NotifyPropertyChanged("SelectedSubtitleLocale");
            }
        }
        public string SelectedFbNum
        {
            get
            {
                //Backing field
                return _selectedFbNum;
            }
            set
            {
                // Same rule as the locale selections: null keeps the current value while the
                // notification is still raised.
                if (value != null)
                {
                    _selectedFbNum = value;
                }
                NotifyPropertyChanged("SelectedFbNum");
            }
        }

        public bool IsGameShowSelected
        {
            get => _isGameShowSelected;
            set
            {
                // The status flags from here on notify only when the value actually changes,
                // unlike the selection setters above, which notify on every assignment.
                if (value != _isGameShowSelected)
                {
                    _isGameShowSelected = value;
                    NotifyPropertyChanged("IsGameShowSelected");
                }
            }
        }

        public bool SelectedResponse
        {
            get
            {
                // A response that was never assigned reads as false, and the backing field is
                // fixed to false from then on.
                if (_selectedResponse == null)
                {
                    _selectedResponse = false;
                }
                return Convert.ToBoolean(_selectedResponse);
            }
            set
            {
                _selectedResponse = value;
                NotifyPropertyChanged("SelectedResponse");
            }
        }
        public bool CourseEnrolled
        {
            get => _courseEnrolled;
            set
            {
                if (value != _courseEnrolled)
                {
                    _courseEnrolled = value;
                    NotifyPropertyChanged("CourseEnrolled");
                }
            }
        }
        public bool CourseTaken
        {
            get => _courseTaken;
            set
            {
                if (value != _courseTaken)
                {
                    _courseTaken = value;
                    NotifyPropertyChanged("CourseTaken");
                }
            }
        }
        public bool CourseEnabled
        {
            get => _courseEnabled;
            set
            {
                if (value != _courseEnabled)
                {
                    _courseEnabled = value;
                    NotifyPropertyChanged("CourseEnabled");
                }
            }
        }
        public bool NextCourse
        {
            get => _nextCourse;
            set
            {
                if (value != _nextCourse)
                {
                    _nextCourse = value;
                    NotifyPropertyChanged("NextCourse");
                }
            }
        }
        public int Progress
        {
            get => _progress;
            set
            {
                // Values below 100 are stored as given and anything from 100 up becomes -1, e.g.
                // 42 stays 42 while 100 and 150 both store -1; negative values pass through
                // unchanged.
                _progress = value < 100 ? value : -1;
                NotifyPropertyChanged("Progress");
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> LanguageListKeyValuePairs
        {
            get
            {
                // Builds a new Locale-to-full-name pair list on every read, so edits to the
                // returned list are not kept; LanguagesList must be set before this is read.
                var kvpList = new ObservableCollection<KeyValuePair<string, string>>();
                foreach (var courseLocale in LanguagesList)
                {
                    kvpList.Add(new KeyValuePair<string, string>(courseLocale.Locale, courseLocale.LocaleFullName));
                }

                return kvpList;
            }
        }

        public ObservableCollection<KeyValuePair<string, string>> SubtitlesBasedOnVersion
        { 
            get 
            {
                // Rebuilt on every read and always starting with a "none" entry whose text is the
                // localized None message, so the list is never empty.
                _subtitlesBasedOnVersion = new ObservableCollection<KeyValuePair<string, string>> { new KeyValuePair<string, string>(("none"), ContainerLocator.Container.Resolve<IMessages>().getMessage("None")) };

                // && binds tighter than ||, so SCB courses get only "none" when the dual-language
                // feature is off, while company, creator and standalone test or eval courses
                // always do. CourseType must be non-null unless that first clause already holds,
                // since ToUpper is called on it.
                if (!FeatureService.IsFeatureEnabled(FeatureService.Keys.DualLangaugePlaybookCourses) && CourseType == "SCB" || 
                    string.Equals(CourseType.ToUpper(), @"COMPANY", StringComparison.InvariantCultureIgnoreCase) || 
                    string.Equals(CourseType.ToUpper(), @"CREATOR", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(CourseType.ToUpper(), @"STANDALONE-TEST", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(CourseType.ToUpper(), @"STANDALONE-EVAL", StringComparison.InvariantCultureIgnoreCase))
                {
                    return _subtitlesBasedOnVersion;
                }

                // Stays null when no locale matches SelectedLocale or its version is null, and
                // then the loop below adds nothing; if several locales match, the last one's
                // version is used.
                string[] currSelectedLocaleVersionList = null;

                //This is the active locale object being examined
                foreach (var l in LanguagesList.Where(l => Equals(l.Locale, SelectedLocale)))
                {
                    currSelectedLocaleVersionList = l.Version?.Split('.');
                }

                foreach (var courseLocale in LanguagesList)
                {
                    // Locales with no version are logged as high-priority warnings and left out of
                    // the list.
                    if (string.IsNullOrEmpty(courseLocale.Version))
                    {
                        _customLogger.Log($"Course {CourseId}'s {courseLocale.Locale} config file is missing the version node.", Category.Warn, BriraTix.Core.Interface.Priority.High);
                        continue;
                    }

                    //Version is expected to be in a 3 number sequence i.e 1.5.9 (Major, Intermediate and Hotfix/minor)
                    var dotVersion = courseLocale.Version?.Split('.');

                    if (dotVersion.Length != 3)
                    { 
                        //We expect Major, Intermediate and Hotfix/Minor eg 1.2.3 - skip anything else
                        _customLogger.Log($"Course {CourseId}'s {courseLocale.Locale} config file has an invalid version.", Category.Warn, BriraTix.Core.Interface.Priority.High);
                        continue; 
                    }

                    //Load _subtitleLanguages only if the current course has the same Major and Intermediate of the for loop's current course object, 
                    if (currSelectedLocaleVersionList != null && string.Equals(currSelectedLocaleVersionList[0], dotVersion[0], StringComparison.InvariantCultureIgnoreCase)
                                                                && string.Equals(currSelectedLocaleVersionList[1], dotVersion[1], StringComparison.InvariantCultureIgnoreCase)
                                                                //and don't add the already selected locale to the subtitles list
                                                                && !Equals(courseLocale.Locale, SelectedLocale))
                    {
                        _subtitlesBasedOnVersion.Add(new KeyValuePair<string, string>(courseLocale.Locale, courseLocale.LocaleFullName));
                    }
                }

                //Reset SubtitleLocale to none if the course version/selected locale changes
                if (!_subtitlesBasedOnVersion.Any(x => x.Key.Equals(SelectedSubtitleLocale, StringComparison.InvariantCultureIgnoreCase)))
                {
                    SelectedSubtitleLocale = "none";
                }

                return _subtitlesBasedOnVersion; 
            }

            set
            {
                // An assigned list lasts only until the next read, because the getter always
                // rebuilds it.
                _subtitlesBasedOnVersion = value;
                NotifyPropertyChanged("SubtitlesBasedOnVersion");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            // Handlers run synchronously on the calling thread, and nothing is raised when no
            // handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public bool CourseFiltered
        {
            get => _courseFiltered;
            set
            {
                // Notifies on every assignment; MenuParentItem.ChildrenCount counts only the items
                // where this flag is false.
                _courseFiltered = value;
                NotifyPropertyChanged("CourseFiltered");
            }
        }

        
    }
}
