/*
 * Shows the downloadable courses held in the container under the name "CoursesToDownload",
 * filtered by search text, language, category and type, and queues them for download one at a time
 * or all together. Every change to the search text or a selection rebuilds Courses through
 * FilterCourses from a fresh copy of the full list. RefreshCourseList fills the three filter lists
 * and resets every filter to show all. Until it runs, the selections are null, which Matches also
 * treats as show all. DownloadAll queues the shown courses that are not yet downloaded or queued,
 * then updates the status message and the download-all flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Webservice.ViewModel
{
    /// <summary>
    /// The course file download manager: the downloadable course files ("CoursesToDownload"),
    /// filtered by search text, language, category and type, each queued by the download file
    /// command, or all at once.
    /// </summary>
    public class WebserviceDownloadFileViewModel : ObservableObject, IWebserviceDownloadFileViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _messages;
        /// <summary>
        /// Starts as "" and the setter turns null into "", so FilterCourses can read its Length
        /// without a null check.
        /// </summary>
        private string _searchText = "";
        /// <summary>
        /// Null until RefreshCourseList sets it to ShowAll; Matches treats null or empty as no
        /// filter.
        /// </summary>
        private string _selectedLanguage;
        private string _selectedCategory;
        private string _selectedCourseType;
        private string _downloadingMessage;
        private bool _isDownloadAllEnabled;
        private ICommand _downloadAllCommand;
        private ICommand _resetSearchCommand;

        public WebserviceDownloadFileViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _messages = containerProvider.Resolve<IMessages>();
            // Read once, so the same string heads each filter list and is the one Matches compares
            // against.
            ShowAll = _messages.getMessage("ShowAll");
        }

        /// <summary>The filter entry that keeps every value.</summary>
        public string ShowAll { get; }

        public string Title => _messages.getMessage("DownloadingCourses");

        public string CloseText => _messages.getMessage("Close");

        public string DownloadAllText => _messages.getMessage("Download");

        public string AutoDownloadMessage => _messages.getMessage("AutomaticallyUpdateCourses");

        /// <summary>
        /// Resolved again on each read; RefreshCourseList raises a change for it so the view reads
        /// the current setting.
        /// </summary>
        public string AutoDownloadSetting => _containerProvider.Resolve<IAutomaticCourseUpdates>().AutomaticCourseUpdates;

        public string AutoDownloadChangeText => _messages.getMessage("CourseDownloadSettings");

        public ObservableCollection<IDbCourse> Courses { get; } = new ObservableCollection<IDbCourse>();

        public ObservableCollection<string> Languages { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Categories { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> CourseTypes { get; } = new ObservableCollection<string>();

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value ?? "";
                RaisePropertyChanged("SearchText");
                // Rebuilds Courses at once from the full list.
                FilterCourses();
            }
        }

        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                _selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
                FilterCourses();
            }
        }

        public string SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
                FilterCourses();
            }
        }

        public string SelectedCourseType
        {
            get => _selectedCourseType;
            set
            {
                _selectedCourseType = value;
                RaisePropertyChanged("SelectedCourseType");
                FilterCourses();
            }
        }

        public string DownloadingMessage
        {
            get => _downloadingMessage;
            set
            {
                _downloadingMessage = value;
                RaisePropertyChanged("DownloadingMessage");
            }
        }

        public bool IsDownloadAllEnabled
        {
            get => _isDownloadAllEnabled;
            set
            {
                _isDownloadAllEnabled = value;
                RaisePropertyChanged("IsDownloadAllEnabled");
            }
        }

        /// <summary>Queues or unqueues the course given as parameter.</summary>
        public ICommand DownloadFileCommand => _containerProvider.Resolve<IWebserviceDownloadFileCommand>();

        public ICommand CloseCommand => _containerProvider.Resolve<IWebserviceDownloadFileControlPanelViewCommand>();

        public ICommand ChangeAutoDownloadCommand => _containerProvider.Resolve<IChangeAutoCourseDownloadsViewCommand>();

        /// <summary>
        /// Created once and kept, so every read returns the same command instance.
        /// </summary>
        public ICommand DownloadAllCommand => _downloadAllCommand ??= new RelayCommand(DownloadAll);

        /// <summary>
        /// Clears the text through the property, so the change is raised and the list is filtered
        /// again.
        /// </summary>
        public ICommand ResetSearchCommand => _resetSearchCommand ??= new RelayCommand(() => SearchText = "");

        /// <summary>
        /// Reads the course list again and fills the filter lists from it; each filter starts at
        /// showing all.
        /// </summary>
        public void RefreshCourseList()
        {
            // One copy feeds all three filter lists, so they agree with each other.
            var all = AllCourses();
            Fill(Languages, all.Select(c => c.LocaleName));
            Fill(Categories, all.Select(c => c.Category));
            Fill(CourseTypes, all.Select(c => c.Type));
            // Sets the fields directly rather than through the setters, so the list is filtered
            // once at the end instead of four times; the raise calls that follow update the view.
            _selectedLanguage = ShowAll;
            _selectedCategory = ShowAll;
            _selectedCourseType = ShowAll;
            _searchText = "";
            RaisePropertyChanged("SelectedLanguage");
            RaisePropertyChanged("SelectedCategory");
            RaisePropertyChanged("SelectedCourseType");
            RaisePropertyChanged("SearchText");
            RaisePropertyChanged("AutoDownloadSetting");
            FilterCourses();
        }

        public void ResetDownloadingMessage()
        {
            // The message is non-empty only while downloads are running.
            DownloadingMessage = _containerProvider.Resolve<IDownloadCourses>().IsDownloadingCourses()
                ? _messages.getMessage("DownloadsInProgress")
                : "";
        }

        public void ResetDownloadAllEnabled()
        {
            // Checks the full list, not the filtered Courses, so the flag stays true while a
            // hidden course can still be downloaded.
            IsDownloadAllEnabled = AllCourses().Any(c => !c.FileDownloaded && !c.FileSelectedToDownload);
        }

        private void DownloadAll()
        {
            // Takes only the courses the current filters show, skipping those already downloaded
            // or already queued.
            var courses = Courses.Where(c => !c.FileDownloaded && !c.FileSelectedToDownload).ToList();
            if (courses.Any())
            {
                _containerProvider.Resolve<IDownloadQueue>().AddMultipleToQueue(courses);
            }

            ResetDownloadingMessage();
            ResetDownloadAllEnabled();
        }

        private System.Collections.Generic.List<IDbCourse> AllCourses()
        {
            // Resolved on each call and copied to a list, so each pass reads the shared collection
            // as it is now.
            return _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload").ToList();
        }

        private void Fill(ObservableCollection<string> list, System.Collections.Generic.IEnumerable<string> values)
        {
            list.Clear();
            list.Add(ShowAll);
            // Drops null and empty values, removes exact duplicates and sorts the rest; for
            // example, "en", "de", null and "en" give ShowAll, "de", "en".
            foreach (var value in values.Where(v => !string.IsNullOrEmpty(v)).Distinct().OrderBy(v => v))
            {
                list.Add(value);
            }
        }

        private bool Matches(string selected, string value)
        {
            // Compares ignoring case, so selecting "EN" keeps courses whose value is "en". Fill
            // removes duplicates case-sensitively, so "en" and "EN" can both be listed, and each
            // keeps both.
            return string.IsNullOrEmpty(selected) || selected == ShowAll || string.Equals(selected, value, StringComparison.OrdinalIgnoreCase);
        }

        private void FilterCourses()
        {
            // Cleared and refilled in place, so views bound to Courses keep the same collection.
            Courses.Clear();
            // A course is kept when all three selections match and the search text is empty or
            // appears, ignoring case, in its Name or ParentName, with null names read as empty.
            // For example, "math" keeps a course whose ParentName is "Mathematics".
            foreach (var course in AllCourses()
                         .Where(c => Matches(_selectedLanguage, c.LocaleName)
                                     && Matches(_selectedCategory, c.Category)
                                     && Matches(_selectedCourseType, c.Type)
                                     && (_searchText.Length == 0
                                         || (c.Name ?? "").IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0
                                         || (c.ParentName ?? "").IndexOf(_searchText, StringComparison.OrdinalIgnoreCase) >= 0))
                         .OrderBy(c => c.ParentName)
                         .ThenBy(c => c.LocaleName))
            {
                Courses.Add(course);
            }
        }
    }
}
