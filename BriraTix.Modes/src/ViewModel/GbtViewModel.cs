/*
 * Runs a four-step wizard in the Prism region "MainContentRegionName", in the order MainView,
 * CourseView, UserView, PresentationView. Next and Back read the first active view's ToString text
 * and request navigation to the neighbouring view. A CollectionChanged handler on the region's
 * active views recomputes the arrow-button flags after each change. That handler is attached only
 * on the first read of BackViewCommand, which is also the only place Previous gets its view
 * collection. The other properties feed the screen from config keys, the registry data folder,
 * files under "_Updates", the monitor list and the resolved user view model.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Modes.Model;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace BriraTix.Modes.ViewModel
{
    /// <summary>
    /// Implements IGBTViewModel. Most display properties resolve their service from the container
    /// and re-read config on every get, so a PropertyChanged event is enough to refresh them.
    /// </summary>
    public class GbtViewModel : ObservableObject, IGBTViewModel
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private ICommand _backButtonCommand;
        private ICommand _nextButtonCommand;
        private IViewsCollection _objActiveViews;
        private IQuatetroConfig _quatetroConfig;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Last known first active view, written by the CollectionChanged handler and by Next. Next
        /// falls back to this value when the region holds more than one active view.
        /// </summary>
        private string _strActiveView = string.Empty;
        private string _strPreviousViewUri = string.Empty;
        /// <summary>
        /// Only non-empty while Next is running, because Next clears it at both its start and its
        /// end.
        /// </summary>
        public string strRedirectViewURI { get; set; } = string.Empty;
        private bool _backButtonDisabled;

        private bool _buttonVisibility;

        private string _backButtonTooltip = string.Empty;

        private ObservableCollection<Core.Infrastructure.Feed> _defaultFeedMessages = new();
        private string _nextButtonTooltip = string.Empty;

        private string _clientLogoUrl;

        private ObservableCollection<KeyValuePair<string, string>> _displayShowOn;

        private string _facilitatorText = string.Empty;

        private ObservableCollection<Core.Infrastructure.Feed> _feedMessages = new();

        private bool _expenderState;

        private bool _facilitatorIsIdentified;

        private bool _facilitatorRequired;

        private string _lastRecordUploadedDate;

        private IDbUser _facilitatorUser;

        private bool _nextButtonDisabled;

        private string _noOfRecordsUploaded;

        /// <summary>
        /// Resolves the logger and config before EnsureContentPlayerVersionIsSet runs, because that
        /// method depends on both. Every new instance also turns off the screen saver and sleep
        /// mode, and restores the saved expander state.
        /// </summary>
        public GbtViewModel(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
            _quatetroConfig = containerProvider.Resolve<IQuatetroConfig>();
            _regionManager = rm;
            ButtonVisibility = false;
            SystemSettings.DisableScreenSaver();
            SystemSettings.DisableSleepMode();
            _expenderState = containerProvider.Resolve<IUserSettings>().GetExpanderState();
            WPFMessageBox.SetContainerProviderInstance(containerProvider);
            EnsureContentPlayerVersionIsSet();
        }

        /// <summary>
        /// Remove all Special/Non alphanumerals characters
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();

            // Keeps only ASCII digits, ASCII letters and '_', in their original order. For
            // example, "\\.\DISPLAY1" becomes "DISPLAY1". Accented letters are dropped, and an
            // all-symbol input returns "".
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Fills "//training_module//course_player_version" only when its current value does not
        /// parse as a Version. Any exception, such as malformed JSON or a missing key, is logged
        /// rather than thrown out of the constructor.
        /// </summary>
        private void EnsureContentPlayerVersionIsSet()
        {
            try
            {
                // A value such as "1.2.3" parses here, so the method exits without touching the
                // file. An empty or free-text value goes on to the fallback.
                if (Version.TryParse(_quatetroConfig.getConfigValue("//training_module//course_player_version"), out var _))
                {
                    return;
                }

                // version.json is looked for in a COURSEPLAYER folder beside the config XML file.
                // If it is absent, the config is left unchanged.
                var filename = Path.Combine(Path.GetDirectoryName(_quatetroConfig.xmlFileName), "COURSEPLAYER", "version.json");
                if (!File.Exists(filename))
                {
                    return;
                }

                // Expects a nested object, for example {"version":{"version":"2.0.1"}}, which
                // writes "2.0.1" into config.
                dynamic json = JObject.Parse(File.ReadAllText(filename));
                var version = json.version.version;
                _quatetroConfig.UpdateConfigValue("//training_module//course_player_version", version.ToString());
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Does nothing when the region is not registered. Substring matching means any view whose
        /// text contains "MainView" counts as the start page.
        /// </summary>
        public void UpdateArrowsImage()
        {
            try
            {
                if (_regionManager.Regions.ContainsRegionWithName("MainContentRegionName"))
                {
                    var objActiveViews = _regionManager.Regions["MainContentRegionName"].ActiveViews;
                    var strActiveView = string.Empty;
                    if (objActiveViews.ToList().Count > 0)
                    {
                        strActiveView = objActiveViews.ToList()[0].ToString();
                    }

                    // On the start page the arrows are hidden and Back is disabled. On every other
                    // page both arrows are shown and enabled. Next always ends up enabled here,
                    // whichever page is active.
                    if (strActiveView.Contains("MainView"))
                    {
                        ButtonVisibility = false;
                        BackButtonDisabled = true;
                        NextButtonDisabled = false;
                    }
                    else
                    {
                        ButtonVisibility = true;
                        BackButtonDisabled = false;
                        NextButtonDisabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        public ICommand NextViewCommand
        {
            // Created lazily and reused. CanSelectionChange always returns true, so enabling is
            // expressed only through the NextButtonDisabled and BackButtonDisabled properties.
            get { return _nextButtonCommand ??= new DelegateCommand<object>(Next, CanSelectionChange); }
        }

        public ICommand BackViewCommand
        {
            get
            {
                // The first read subscribes to the region's ActiveViews. Without this read, the
                // arrow flags never follow navigation and Previous has no collection to inspect.
                if (_backButtonCommand == null)
                {
                    _objActiveViews = _regionManager.Regions["MainContentRegionName"].ActiveViews;
                    _objActiveViews.CollectionChanged += objActiveViews_CollectionChanged;

                    _backButtonCommand = new DelegateCommand<object>(Previous, CanSelectionChange);
                }

                return _backButtonCommand;
            }
        }

        /// <summary>
        /// Advances one step: MainView to CourseView, CourseView to UserView, UserView to
        /// PresentationView. On PresentationView it runs the resolved IPlayerViewCommand instead of
        /// navigating.
        /// </summary>
        public void Next(object parameter)
        {
            strRedirectViewURI = string.Empty;

            var objActiveViews = _regionManager.Regions["MainContentRegionName"].ActiveViews;
            // Re-reads the active view only when there is at most one. With several active views,
            // the cached _strActiveView is used instead.
            if (objActiveViews.ToList().Count <= 1)
            {
                _strActiveView = objActiveViews.ToList()[0].ToString();
            }

            if (!string.IsNullOrEmpty(_strActiveView))
            {
                if (_strActiveView.Contains("MainView"))
                {
                    strRedirectViewURI = "CourseView";
                }
                else if (_strActiveView.Contains("CourseView"))
                {
                    strRedirectViewURI = "UserView";
                }
                else if (_strActiveView.Contains("UserView"))
                {
                    strRedirectViewURI = "PresentationView";
                }
                else if (_strActiveView.Contains("PresentationView"))
                {
                    // Leaves strRedirectViewURI empty, so the navigation block below is skipped
                    // and the button flags stay as they were.
                    _containerProvider.Resolve<IPlayerViewCommand>().Execute(null);
                }
            }

            // Back is enabled and Next disabled right after the request. A later CollectionChanged
            // runs UpdateArrowsImage, which re-enables Next.
            if (!string.IsNullOrEmpty(strRedirectViewURI))
            {
                _regionManager.RequestNavigate("MainContentRegionName", new Uri(strRedirectViewURI, UriKind.Relative));
                BackButtonDisabled = false;
                NextButtonDisabled = true;
            }

            strRedirectViewURI = string.Empty;
        }

        /// <summary>
        /// Mirror of Next in reverse. From MainView, or from an unrecognised view, nothing happens.
        /// </summary>
        public void Previous(object parameter)
        {
            var strCurrentActiveView = string.Empty;
            _strPreviousViewUri = string.Empty;

            // Reads _objActiveViews, which is only assigned in the BackViewCommand getter, so the
            // command must be read before this method runs.
            if (_objActiveViews.ToList().Count <= 1)
            {
                strCurrentActiveView = _objActiveViews.ToList()[0].ToString();
            }

            if (!string.IsNullOrEmpty(strCurrentActiveView))
            {
                // Returning to MainView hides the arrows. Going back to CourseView or UserView
                // keeps them visible.
                if (strCurrentActiveView.Contains("CourseView"))
                {
                    ButtonVisibility = false;
                    _strPreviousViewUri = "MainView";
                }
                else if (strCurrentActiveView.Contains("UserView"))
                {
                    ButtonVisibility = true;
                    _strPreviousViewUri = "CourseView";
                }
                else if (strCurrentActiveView.Contains("PresentationView"))
                {
                    ButtonVisibility = true;
                    _strPreviousViewUri = "UserView";
                }
            }

            if (!string.IsNullOrEmpty(_strPreviousViewUri))
            {
                _regionManager.RequestNavigate("MainContentRegionName", new Uri(_strPreviousViewUri, UriKind.Relative));
                NextButtonDisabled = false;
            }

            _strPreviousViewUri = string.Empty;
        }

        /// <summary>
        /// Caches the first active view for Next and then refreshes the arrow flags. An empty
        /// collection, such as during a view swap, is ignored.
        /// </summary>
        private void objActiveViews_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_objActiveViews.ToList().Count >= 1)
            {
                _strActiveView = _objActiveViews.ToList()[0].ToString();

                UpdateArrowsImage();
            }
        }

        /// <summary>
        /// Shared by both commands and always true.
        /// </summary>
        public bool CanSelectionChange(object? arg)
        {
            return true;
        }

        public bool ButtonVisibility

        {
            get
            {
                return _buttonVisibility;
            }
            set
            {
                _buttonVisibility = value;
                RaisePropertyChanged("ButtonVisibility");
            }
        }

        public bool BackButtonDisabled
        {
            get { return _backButtonDisabled; }
            set
            {
                _backButtonDisabled = value;
                RaisePropertyChanged();
            }
        }

        public bool NextButtonDisabled
        {
            get { return _nextButtonDisabled; }
            set
            {
                _nextButtonDisabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Fallback list returned by FeedMessages when message.xml is absent or cannot be read.
        /// </summary>
        public ObservableCollection<Core.Infrastructure.Feed> DefaultFeedMessages
        {
            get { return _defaultFeedMessages; }
            set
            {
                _defaultFeedMessages = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt on every read, not cached. It loads "_Updates\message.xml" through RssService
        /// when that file exists, and otherwise uses DefaultFeedMessages.
        /// </summary>
        public ObservableCollection<Core.Infrastructure.Feed> FeedMessages
        {
            get
            {
                var dataLocation = _containerProvider.Resolve<IQuatetroRegistry>().DataLocation;
                // Cuts the data path at the last "DATA". For example, "C:\App\DATA" becomes
                // "C:\App\". This trim runs before the try, so only the file check and parsing
                // fall back on error.
                dataLocation = dataLocation.Substring(0, dataLocation.LastIndexOf("DATA", StringComparison.Ordinal));
                try
                {
                    if (File.Exists(dataLocation + "\\_Updates\\message.xml"))
                    {
                        RssService myRssService = new RssService(dataLocation + "\\_Updates\\message.xml", _containerProvider);
                        _feedMessages = ObservableCollectionHelper.ToObservableCollection(myRssService.GetLatest());
                    }
                    else { _feedMessages = DefaultFeedMessages; }
                }
                catch (Exception)
                {
                    _feedMessages = DefaultFeedMessages;
                }
                return _feedMessages;
            }
            set
            {
                _feedMessages = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Prefers "_Updates\ClientLogo.png" under the same trimmed data folder, and otherwise uses
        /// the packed default image.
        /// </summary>
        public string ClientLogoURL
        {
            get
            {
                var dataLocation = _containerProvider.Resolve<IQuatetroRegistry>().DataLocation;
                dataLocation = dataLocation.Substring(0, dataLocation.LastIndexOf("DATA", StringComparison.Ordinal));
                try
                {
                    if (File.Exists(dataLocation + "\\_Updates\\ClientLogo.png"))
                    {
                        // Because of ??=, the first value chosen is kept. A logo file added later
                        // is not picked up until the setter replaces the value.
                        _clientLogoUrl ??= dataLocation + "\\_Updates\\ClientLogo.png";
                    }
                    else { _clientLogoUrl ??= "/BriraTix.Shell;component/Images/Player-Remote-Training-Classroom@2x.png"; }
                }
                catch (Exception)
                {
                    _clientLogoUrl ??= "/BriraTix.Shell;component/Images/Player-Remote-Training-Classroom@2x.png";
                }
                return _clientLogoUrl;
            }
            set
            {
                _clientLogoUrl = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Caches the first non-empty "last_record_uploaded_date" config value. It is then
        /// formatted through GenericDisplayDate on every read, which may receive null when none was
        /// ever found.
        /// </summary>
        public string LastRecordUploadedDate
        {
            get
            {
                var getUploadedDate = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//last_record_uploaded_date");
                if (!string.IsNullOrEmpty(getUploadedDate))
                {
                    // A later config change does not replace an already cached date. Only the
                    // setter does.
                    _lastRecordUploadedDate ??= getUploadedDate;
                }
                return DisplayLocalizedDates.GenericDisplayDate(_lastRecordUploadedDate, _quatetroConfig, true);
            }
            set
            {
                _lastRecordUploadedDate = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Same caching rule as LastRecordUploadedDate, but the raw config string is returned
        /// unformatted and can be null.
        /// </summary>
        public string NoOfRecordsUploaded
        {
            get
            {
                var xmlUploadedRecord = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//no_of_records_uploaded");
                if (!string.IsNullOrEmpty(xmlUploadedRecord))
                {
                    _noOfRecordsUploaded ??= xmlUploadedRecord;
                }
                return _noOfRecordsUploaded;
            }
            set
            {
                _noOfRecordsUploaded = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Builds a new list of monitors on every read. Each entry pairs a localized "Display N"
        /// label with the screen's sanitized device name.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ShowOnValues
        {
            get
            {
                _displayShowOn = new ObservableCollection<KeyValuePair<string, string>>();
                // The primary screen is always labelled 1, and other screens count up from 2 in
                // AllScreens order. For example, with screens [secondary, primary, secondary], the
                // labels are 2, 1, 3.
                int i = 2;
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.Primary)
                    {
                        var strPrimaryMonitorDisplay = _containerProvider.Resolve<IMessages>().getMessage("Display") + " " + 1;
                        _displayShowOn.Add(new KeyValuePair<string, string>(strPrimaryMonitorDisplay, RemoveSpecialCharacters(screen.DeviceName)));
                    }
                    else
                    {
                        var strSecondaryMonitorDisplay = _containerProvider.Resolve<IMessages>().getMessage("Display") + " " + i;
                        _displayShowOn.Add(new KeyValuePair<string, string>(strSecondaryMonitorDisplay, RemoveSpecialCharacters(screen.DeviceName)));
                        i++;
                    }
                }
                return _displayShowOn;
            }
            set
            {
                _displayShowOn = value;
                RaisePropertyChanged("ShowOnValues");
            }
        }

        public Visibility BadgeRegistrationEnabled
        {
            get
            {
                // "yes" in any casing shows the badge option; any other value, or empty, collapses
                // it.
                return string.Equals(_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//show_barcode"), "yes", StringComparison.InvariantCultureIgnoreCase) ? Visibility.Visible : Visibility.Collapsed;
            }
            // Ignores the assigned value. Setting it only raises PropertyChanged, so bindings
            // re-read the config.
            set
            {
                RaisePropertyChanged("BadgeRegistrationEnabled");
            }
        }

        public string BackButtonTooltip
        {
            get { return _backButtonTooltip; }
            set
            {
                _backButtonTooltip = value;
                RaisePropertyChanged();
            }
        }
        public string NextButtonTooltip
        {
            get { return _nextButtonTooltip; }
            set
            {
                _nextButtonTooltip = value;
                RaisePropertyChanged("NextButtonTooltip");
            }
        }

        /// <summary>
        /// Each change is also saved through IUserSettings, which the constructor reads back on the
        /// next start.
        /// </summary>
        public bool ExpenderState
        {
            get { return _expenderState; }
            set
            {
                _expenderState = value;

                _containerProvider.Resolve<IUserSettings>().SetExpanderState(value);

                RaisePropertyChanged();
            }
        }

        public bool FacilitatorRequired
        {
            get
            {
                // Recomputed from config on every read; "yes" in any casing means required.
                _facilitatorRequired = string.Equals(_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//facilitator_required"), "yes", StringComparison.InvariantCultureIgnoreCase);
                return _facilitatorRequired;
            }
            // The stored value is overwritten by the getter on the next read, so this setter
            // mainly serves to raise PropertyChanged.
            set
            {
                _facilitatorRequired = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Identified means the resolved IUserViewModel has a FacilitatorUser. This class's own
        /// FacilitatorUser property is not consulted.
        /// </summary>
        public bool FacilitatorIsIdentified
        {
            get
            {
                _facilitatorIsIdentified = _containerProvider.Resolve<IUserViewModel>().FacilitatorUser != null;
                return _facilitatorIsIdentified;
            }
            set
            {
                _facilitatorIsIdentified = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Returns the strings "Visible" or "Collapsed" rather than a Visibility value. Has no
        /// setter.
        /// </summary>
        public string FacilitatorSignInEnabled
        {
            get
            {
                var configSetting = _containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//settings//player_requires_facilitator_login");
                var settingValue = false;
                // Only text that bool.TryParse accepts as true, such as "true" or "True", shows
                // sign-in. "yes", empty or unparsable values all give "Collapsed".
                bool.TryParse(configSetting, out settingValue);

                if (settingValue == false)
                {
                    return "Collapsed";
                }
                else
                {
                    return "Visible";
                }

            }
        }

        public string FacilitatorText
        {
            get { return _facilitatorText; }
            set
            {
                _facilitatorText = value;
                RaisePropertyChanged();
            }
        }

        public IDbUser FacilitatorUser
        {
            get { return _facilitatorUser; }
            set
            {
                _facilitatorUser = value;
                RaisePropertyChanged();
            }
        }
    }
}
