using BriraTix.Core;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Display.Model;
using BriraTix.Main.ViewModel;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using Timer = System.Timers.Timer;

namespace BriraTix.Main.ViewModel
{
    /// <summary>
    /// Change notification comes from ObservableObject. Every bindable setter below passes its own
    /// property name as a string literal, so renaming a property also needs that string updated or
    /// bindings stop refreshing.
    /// </summary>
    public class MainViewModel : Core.Infrastructure.ObservableObject, IMainViewModel
    {
        #region Variables

        /// <summary>
        /// Each command field starts null and is filled the first time its ICommand property is
        /// read, then reused for later reads.
        /// </summary>
        private IViewHelpCommand _viewHelpCommand;
        private IFeedbackLinkCommand _feedbackLinkCommand;
        private IFacilitatorLoginSignOutConfirmCommand _facilitatorLoginSignOutConfirmCommand;
        private IViewControlPanelCommand _viewControlPanelCommand;
        private INewUserViewCommand _newUserCommand;
        private IRemoteAdminUpdateViewCommand _remoteAdminUpdateCommand;
        private ILmsAdminUpdateViewCommand _lmsAdminUpdateViewCommand;
        private IPutTrainingRecordsCommand _uploadTRs;
        private ILmsAdminUpdateOpenLmsUrlCommand _lmsAdminUpdateOpenLmsUrlCommand;
        private IMainUserControlLoadedCommand _mainUserControlLoadedCommand;
        private IMainPlayVideoCommand _mainPlayVideoCommand;
        private IMainRunSetupCommand _mainRunSetupCommand;
        private ILaunchUpdaterCommand _launchUpdaterCommand;
        private IWebserviceDownloadViewCommand _webserviceDownloadViewCommand;
        private IClientMediaViewCommand _clientMediaViewCommand;
        /// <summary>
        /// Configuration reader queried with path-style keys such as "//startup//locale". It is
        /// resolved in the constructor before the mail task starts, because that task reads it from
        /// a thread-pool thread.
        /// </summary>
        private readonly IQuatetroConfig _sisConfig;
        private IReportsGetReportCommand _reportsGetReportCommand;
        private IReportsGetDateRangeViewCommand _reportsGetDateRangeViewCommand;
        private IDownloadZipRecordsCommand _downloadZipRecordsCommand;

        /// <summary>
        /// Localized message lookup. It also carries singleSetOffRemoteId, which Status reads and
        /// clears after a reconnect.
        /// </summary>
        private readonly IMessages _msgFile;
        private readonly IQuatetroRegistry _registry;
        private readonly ILocalizationService _localizationService;
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Holds the result of the last connectivity message box. Status resets it to None once the
        /// box has returned.
        /// </summary>
        private MessageBoxResult _result;
        private IMainBorderMouseEnter _mainBorderMouseEnter;
        private IMainBorderMouseLeave _mainBorderMouseLeave;
        private IMediaElementMediaOpenedCommand _mediaElementMediaOpenedCommand;
        private IMediaElementPlayMediaCommand _mediaElementPlayMediaCommand;
        private IMediaElementPauseMediaCommand _mediaElementPauseMediaCommand;
        private IItemsControlLoadedCommand _itemsControlLoadedCommand;
        private IItemsControlMouseEnterCommand _itemsControlMouseEnterCommand;
        private IItemsControlMouseLeaveCommand _itemsControlMouseLeaveCommand;

        /// <summary>
        /// A fixed link for binding. Unlike URLType, it does not vary with the configured locale.
        /// </summary>
        public Uri ProductNewsUri { get; } = new Uri("https://productnews.example/easier-group-training-player-version-8-4");
        #endregion

        #region Properties

        /// <summary>
        /// Holds the help link chosen in the constructor from the configured locale. It stays null
        /// when the locale setting is empty or missing.
        /// </summary>
        public string URLType
        {
            get { return _navigateURL; }
            set
            {
                _navigateURL = value;
                RaisePropertyChanged("URLType");
            }
        }

        /// <summary>
        /// Recomputed on every read and never announced through PropertyChanged, so the label shows
        /// whatever the registry reports when the binding reads it.
        /// </summary>
        public string QuatetroVersion => _msgFile.getMessage("PlayerColon") + " " + _registry.PlayerVersion;

        public string TemplateVersion
        {
            get
            {
                // Rebuilt on every get. The backing field only keeps the last composed string and
                // is not used as a cache.
                _templateVersion = _msgFile.getMessage("TemplatesColon") + " " + _registry.TemplatesVersion;
                return _templateVersion;
            }
        }

        public string QuatetroLogoCopyright
        {
            get
            {
                var copyrightString = _msgFile.getMessage("CreatorAboutCopyright");
                return string.Format(copyrightString, $"2004-{DateTime.Now.Year}");
            }
        }

        public string LanguageLabel => _msgFile.getMessage("Language:");

        /// <summary>
        /// Queried from the localization service on each read, with no caching here.
        /// </summary>
        public IDictionary<string, string> LanguageTypeValues => _localizationService.GetLanguages();

        /// <summary>
        /// Looked up once and cached. A later language switch in the same session does not change
        /// this header.
        /// </summary>
        public string TabHeaderText => _headerText ?? (_headerText = _msgFile.getMessage("Main"));

        /// <summary>
        /// A literal string that does not pass through the message file, so it is not localized.
        /// </summary>
        public string NextButtonText => "Go to Courses";

        private WebClient SimpleWebClient
        {
            get { return _simpleWebClient; }
            set
            {
                _simpleWebClient = value;
                RaisePropertyChanged("SimpleWebClient");
            }
        }

        public Timer NewsTimer
        {
            get { return _newsTimer; }
            set
            {
                _newsTimer = value;
                RaisePropertyChanged("NewsTimer");
            }
        }

        /// <summary>
        /// Set only by UpdateCoursePlayerParserVersion, either from config at startup or from a
        /// published version event.
        /// </summary>
        public string CoursePlayerVersion
        {
            get { return _coursePlayerVersion; }
            set
            {
                _coursePlayerVersion = value;
                RaisePropertyChanged("CoursePlayerVersion");
            }
        }

        public string CourseParserVersion
        {
            get { return _courseParserVersion; }
            set
            {
                _courseParserVersion = value;
                RaisePropertyChanged("CourseParserVersion");
            }
        }

        /// <summary>
        /// Set by ChangeUpdateVisibility when UpdateAvailableEvent fires.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get { return _isUpdateAvailable; }
            set
            {
                _isUpdateAvailable = value;
                RaisePropertyChanged("IsUpdateAvailable");
            }
        }

        /// <summary>
        /// Filled, together with WhatsNew and NewFeatures, from the first three locale-matching
        /// entries of the what's-new XML.
        /// </summary>
        public string GreetingMessage
        {
            get { return _greetingMessage; }
            set
            {
                _greetingMessage = value;
                RaisePropertyChanged("GreetingMessage");
            }
        }

        public string WhatsNew
        {
            get { return _whatsNew; }
            set
            {
                _whatsNew = value;
                RaisePropertyChanged("WhatsNew");
            }
        }

        public string NewFeatures
        {
            get { return _newFeatures; }
            set
            {
                _newFeatures = value;
                RaisePropertyChanged("NewFeatures");
            }
        }

        public string SelectedLanguage
        {
            // Falls back to the configured locale on first read and caches it. The setter only
            // stores the choice; it does not write the configuration.
            get { return _selectedLanguage ?? ( _selectedLanguage = _sisConfig.getConfigValue("//startup//locale")); }
            set
            {
                _selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }

        public ICommand MainPlayVideoCommand => _mainPlayVideoCommand ?? (_mainPlayVideoCommand = _containerProvider.Resolve<IMainPlayVideoCommand>());

        public ICommand MainRunSetupCommand => _mainRunSetupCommand ?? (_mainRunSetupCommand = _containerProvider.Resolve<IMainRunSetupCommand>());

        public ICommand MainUserControlLoadedCommand => _mainUserControlLoadedCommand ?? (_mainUserControlLoadedCommand = _containerProvider.Resolve<IMainUserControlLoadedCommand>());

        public ICommand ViewHelpCommand => _viewHelpCommand ?? (_viewHelpCommand = _containerProvider.Resolve<IViewHelpCommand>());

        public ICommand FeedbackLinkCommand => _feedbackLinkCommand ?? (_feedbackLinkCommand = _containerProvider.Resolve<IFeedbackLinkCommand>());

        public ICommand FacilitatorLoginSignOutConfirmCommand => _facilitatorLoginSignOutConfirmCommand ?? (_facilitatorLoginSignOutConfirmCommand = _containerProvider.Resolve<IFacilitatorLoginSignOutConfirmCommand>());
        public ICommand ViewControlPanelCommand => _viewControlPanelCommand ?? (_viewControlPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>());
        public ICommand NewUserCommand => _newUserCommand ?? (_newUserCommand = _containerProvider.Resolve<INewUserViewCommand>());
        /// <summary>
        /// Unlike the cached commands, this one builds a new DelegateCommand on every read and
        /// resolves the download command each time it executes.
        /// </summary>
        public ICommand DownloadCoursesAndUsersCommand => new DelegateCommand<object>(SyncUsersDownloadCourses);

        private void SyncUsersDownloadCourses(object parameter)
        {
            _containerProvider.Resolve<IDownloadCoursesAndUsersCommand>().Execute(parameter);
        }
        public ICommand UploadTrainingRecordsCommand => _uploadTRs ??(_uploadTRs = _containerProvider.Resolve<IPutTrainingRecordsCommand>());
        public ICommand RemoteAdminUpdateCommand => _remoteAdminUpdateCommand ?? (_remoteAdminUpdateCommand = _containerProvider.Resolve<IRemoteAdminUpdateViewCommand>());
        
        public ICommand LmsAdminUpdateViewCommand => _lmsAdminUpdateViewCommand ?? (_lmsAdminUpdateViewCommand = _containerProvider.Resolve<ILmsAdminUpdateViewCommand>());

        public ICommand LmsAdminUpdateOpenLmsUrlCommand => _lmsAdminUpdateOpenLmsUrlCommand ?? (_lmsAdminUpdateOpenLmsUrlCommand = _containerProvider.Resolve<ILmsAdminUpdateOpenLmsUrlCommand>());
        public ICommand WebserviceDownloadViewCommand => _webserviceDownloadViewCommand ?? (_webserviceDownloadViewCommand = _containerProvider.Resolve<IWebserviceDownloadViewCommand>());
        public ICommand ClientMediaViewCommand => _clientMediaViewCommand ?? (_clientMediaViewCommand = _containerProvider.Resolve<IClientMediaViewCommand>());

        

        public ICommand MainNextTabCommand => null;
        public ICommand ReportsGetReportCommand => _reportsGetReportCommand ?? (_reportsGetReportCommand = _containerProvider.Resolve<IReportsGetReportCommand>());
        public ICommand ReportsGetDateRangeViewCommand => _reportsGetDateRangeViewCommand ?? (_reportsGetDateRangeViewCommand = _containerProvider.Resolve<IReportsGetDateRangeViewCommand>());

        public ICommand DownloadZipRecordsCommand => _downloadZipRecordsCommand ?? (_downloadZipRecordsCommand = _containerProvider.Resolve<IDownloadZipRecordsCommand>());

        #region Main Carousel Commands

        /// <summary>
        /// Hover and media commands for the news carousel, resolved lazily like the rest.
        /// </summary>
        public ICommand MainBorderMouseEnter => _mainBorderMouseEnter ?? (_mainBorderMouseEnter = _containerProvider.Resolve<IMainBorderMouseEnter>());
        public ICommand MainBorderMouseLeave => _mainBorderMouseLeave ?? (_mainBorderMouseLeave = _containerProvider.Resolve<IMainBorderMouseLeave>());

        public ICommand MediaElementMediaOpenedCommand => _mediaElementMediaOpenedCommand ?? (_mediaElementMediaOpenedCommand = _containerProvider.Resolve<IMediaElementMediaOpenedCommand>());
        public ICommand MediaElementPlayMediaCommand => _mediaElementPlayMediaCommand ??  (_mediaElementPlayMediaCommand=_containerProvider.Resolve<IMediaElementPlayMediaCommand>());
        public ICommand MediaElementPauseMediaCommand => _mediaElementPauseMediaCommand ?? (_mediaElementPauseMediaCommand=_containerProvider.Resolve<IMediaElementPauseMediaCommand>());
        public ICommand ItemsControlLoadedCommand => _itemsControlLoadedCommand ?? (_itemsControlLoadedCommand = _containerProvider.Resolve<IItemsControlLoadedCommand>());
        public ICommand ItemsControlMouseEnterCommand => _itemsControlMouseEnterCommand ?? (_itemsControlMouseEnterCommand = _containerProvider.Resolve<IItemsControlMouseEnterCommand>());
        public ICommand ItemsControlMouseLeaveCommand => _itemsControlMouseLeaveCommand ?? (_itemsControlMouseLeaveCommand = _containerProvider.Resolve<IItemsControlMouseLeaveCommand>());
        #endregion

        /// <summary>
        /// Bound as a restart action but backed by the updater launch command.
        /// </summary>
        public ICommand RestartAppCommand => _launchUpdaterCommand ?? (_launchUpdaterCommand = _containerProvider.Resolve<ILaunchUpdaterCommand>());
        
        public string TotalTime
        {
            get { return _totalTime; }
            set
            {
                _totalTime = value;
                RaisePropertyChanged("TotalTime");
            }
        }
        
        public Visibility PlayButtonVisibility
        {
            get { return _playButtonVisibility; }
            set
            {
                _playButtonVisibility = value;
                RaisePropertyChanged("PlayButtonVisibility");
            }
        }

        public Visibility PauseButtonVisibility
        {
            get { return _pauseButtonVisibility; }
            set
            {
                _pauseButtonVisibility = value;
                RaisePropertyChanged("PauseButtonVisibility");
            }
        }

        public int NewsItemsControlIndex
        {
            get { return _newsItemsControlIndex; }
            set
            {
                _newsItemsControlIndex = value;
                RaisePropertyChanged("NewsItemsControlIndex");
            }
        }

        /// <summary>
        /// Cached after the first lookup. The leading space separates the text from the preceding
        /// inline content, and the second argument passes the command name into the message lookup.
        /// </summary>
        public string MainLatestClassRecordsClickHereText => _mainLatestClassRecordsClickHereText ?? (_mainLatestClassRecordsClickHereText = " " + _msgFile.getMessage("MainLatestClassRecordsClickHereText",CommandNames.UpdateFacilitator));

        public string DownloadRecordsText => _downloadRecordsText??(_downloadRecordsText = " " + _msgFile.getMessage("DownloadRecords", CommandNames.DownloadZipRecordsCommand));
        
        public string MainQuatetroFeaturesVideoClickHereText => _mainQuatetroFeaturesVideoClickHereText ?? (_mainQuatetroFeaturesVideoClickHereText = _msgFile.getMessage("MainQUATETROFeaturesVideoClickHereText", CommandNames.Help));
        #endregion

        private delegate void SampleDelgate();
        private string _navigateURL;
        private string _templateVersion;
        private string _headerText;
        private WebClient _simpleWebClient;
        private Timer _newsTimer;
        private string _coursePlayerVersion;
        private string _courseParserVersion;
        private bool _isUpdateAvailable;
        private string _greetingMessage;
        private string _whatsNew;
        private string _newFeatures;
        private string _selectedLanguage;
        private string _totalTime;
        private Visibility _playButtonVisibility;
        /// <summary>
        /// Play starts visible, because Visible is the zero value of Visibility, while pause starts
        /// collapsed, so only the play button shows before any media plays.
        /// </summary>
        private Visibility _pauseButtonVisibility = Visibility.Collapsed;
        private int _newsItemsControlIndex;
        private string _mainLatestClassRecordsClickHereText;
        private string _downloadRecordsText;
        private string _mainQuatetroFeaturesVideoClickHereText;
        private string _basestationChangedMessage;
        /// <summary>
        /// Starts false, so no connectivity popup appears until a CanPopUpConnectivtyChange event
        /// publishes true.
        /// </summary>
        private bool _canPopUpConnectivityChange;

        #region Constructor

        public MainViewModel(IContainerProvider containerProvider, IRegionManager rm, ILocalizationService localizationService)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _localizationService = localizationService;
            // Messages and config are resolved before SendMailAsync runs, since the background
            // task reads both fields immediately.
            _msgFile = containerProvider.Resolve<IMessages>();
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();

            // Not awaited, so construction continues while the mail work runs on the thread pool.
            // SendMailAsync already catches its own exceptions.
            SendMailAsync().ContinueWith(t =>
            {
                var r = t.Exception;
            });
            var cm = containerProvider.Resolve<IConnectionModel>();
            // Raised by the connection model on whatever thread it uses. Status moves the popup
            // onto the UI dispatcher itself.
            cm.ConnectionStatusChanged += (s, e) => { Status(); };
            var logger = containerProvider.Resolve<ICustomLogger>();
            _registry = containerProvider.Resolve<IQuatetroRegistry>();
            var ea = containerProvider.Resolve<IEventAggregator>();
            ea.GetEvent<CanPopUpConnectivtyChange>().Subscribe(ChangeConnectivtyChange);
            // Registry reads sit in a try block so that missing version values are logged as an
            // exception entry instead of aborting construction.
            try
            {
                logger.Log("QUATETRO tracker -- Player Version: " + _registry.PlayerVersion, Category.Info, Priority.Medium);
                logger.Log("QUATETRO tracker -- Templates Version: " + _registry.TemplatesVersion, Category.Info, Priority.Medium);
                logger.Log("QUATETRO tracker -- Templates Full Version: " + _registry.Version, Category.Info, Priority.Medium);
                logger.Log("QUATETRO tracker -- Content Version: " + _registry.ModuleVersion, Category.Info, Priority.Medium);
            }
            catch (Exception ex)
            {
                logger.Log($"Reading Player and templates versions from registry: {ex.Message}", Category.Exception, Priority.Medium);
            }

            // Seeds the shared feed view model with a single localized greeting item that has an
            // empty Url.
            var feeds = new ObservableCollection<Feed>()
            {
                new Feed() {Description = _msgFile.getMessage("GreetingMessage"), Title = _msgFile.getMessage("GreetingsFromAlchemy"), Url = ""}
            };
            containerProvider.Resolve<IGBTViewModel>().DefaultFeedMessages = feeds;

            // Subscribing before Start means an update reported while the updater starts still
            // reaches ChangeUpdateVisibility.
            ea.GetEvent<UpdateAvailableEvent>().Subscribe(ChangeUpdateVisibility);
            var updaterTask = containerProvider.Resolve<IUpdaterTask>();
            updaterTask.Start(true);

            // The first call passes null to fill both labels from config. Published versions then
            // overwrite them through the subscription.
            UpdateCoursePlayerParserVersion(null);
            ea.GetEvent<UpdateCoursePlayerParserVersionEvent>().Subscribe(UpdateCoursePlayerParserVersion);

            // The locale is lower-cased and matched by substring, with Spanish checked before
            // French. For example, "fr-CA" becomes "fr-ca", has no "es", contains "fr", and gets
            // the French link. Any other non-empty locale gets the English link.
            var locale = _sisConfig.getConfigValue("//startup//locale")?.ToLower();
            if (!string.IsNullOrEmpty(locale))
            {
                if (locale.Contains("es"))
                {
                    URLType = "https://help.example/hc/es-mx/categories/360002816012-Training-Player";
                }
                else if (locale.Contains("fr"))
                {
                    URLType = "https://help.example/hc/fr-ca/categories/360002816012-Training-Player";
                }
                else
                {
                    URLType = "https://help.example/hc/en-us/categories/360002816012-Training-Player";
                }
            }
        }
        /// <summary>
        /// A non-null argument supplies version values from the event; null reads them from the
        /// training_module config keys. Either way, each label is the localized prefix, a space,
        /// and the version value.
        /// </summary>
        public void UpdateCoursePlayerParserVersion(CoursePlayerParserVersions coursePlayerParserVersions)
        {
            if (coursePlayerParserVersions is not null)
            {
                CoursePlayerVersion = $"{_msgFile.getMessage("CoursePlayerColon")} {coursePlayerParserVersions.CoursePlayerVersion}";
                CourseParserVersion = $"{_msgFile.getMessage("CourseParserColon")} {coursePlayerParserVersions.CourseParserVersion}";
            }
            else
            {
                CoursePlayerVersion = $"{_msgFile.getMessage("CoursePlayerColon")} {_sisConfig.getConfigValue("//training_module//course_player_version")}";
                CourseParserVersion = $"{_msgFile.getMessage("CourseParserColon")} {_sisConfig.getConfigValue("//training_module//course_parser_version")}";
            }
        }
        /// <summary>
        /// Stores whether a connectivity popup may be shown. Status also clears and re-arms this
        /// flag around each popup.
        /// </summary>
        private void ChangeConnectivtyChange(bool b)
        {
            _canPopUpConnectivityChange = b;
        }

        /// <summary>
        /// Properties are updated before loading text, so the update indicator changes even when no
        /// what's-new file exists.
        /// </summary>
        private void ChangeUpdateVisibility(bool isUpdateAvailable)
        {
            IsUpdateAvailable = isUpdateAvailable;
            if (isUpdateAvailable)
            {
                LoadWhatsNew();
            }
        }

        private void LoadWhatsNew()
        {
            // If the file is absent, GreetingMessage, WhatsNew and NewFeatures keep their previous
            // values.
            if (File.Exists(PlayerUpdateWorker.WhatsNewPath))
            {
                // The lower-cased locale is used as the XML element name. Entries 0, 1 and 2 map
                // in document order to greeting, what's new and new features.
                var locale = _sisConfig.getConfigValue("//startup//locale").ToLower();

                var featureList = GetFeatureList(PlayerUpdateWorker.WhatsNewPath, locale);

                GreetingMessage = featureList[0];
                WhatsNew = featureList[1];
                NewFeatures = featureList[2];
            }
        }

        /// <summary>
        /// Collects, in document order, the text of every descendant element whose name equals the
        /// locale. The string cast joins all nested text of each element.
        /// </summary>
        private List<string> GetFeatureList(string xmlFile, string locale)
        {
            var xmlDoc = XElement.Load(xmlFile);

            var features = new List<string>();
            foreach (var field in xmlDoc.Descendants(locale))
            {
                features.Add((string)field);
            }

            return features;
        }
        #endregion

        /// <summary>
        /// Connectivty Status change.
        /// </summary>
        public string BasestationChangedMessage => _basestationChangedMessage ?? 
                                                   (_basestationChangedMessage = _msgFile.getMessage("EnrollBasestationChangedMessage"));

        /// <summary>
        /// Wraps MailSendAsync so that any failure is swallowed here and never reaches the
        /// constructor's continuation.
        /// </summary>
        private async Task SendMailAsync()
        {
            try
            {
                await MailSendAsync();
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Runs on the thread pool. It sends only when the product registry key exists and a
        /// runonce.txt marker sits in its DataPath folder, so normal startups send nothing.
        /// </summary>
        private Task MailSendAsync()
        {
            return Task.Run(() =>
            {
                var mail = new MailMessage();
                var t = new SendMail(_containerProvider);
                // Opened under HKEY_LOCAL_MACHINE. A null key means no data path is known and no
                // mail is attempted.
                var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Alchemy Systems\\QUATETRO");
                if (key != null)
                {
                    var regPath = key.GetValue("DataPath").ToString() + "\\runonce.txt";
                    if (File.Exists(regPath))
                    {
                        // The recipient, sender account and subject come from config and the
                        // message file. The body is HTML built by SendMail from the container.
                        var to = _sisConfig.getConfigValue("//startup//email_to_support");
                        mail.To.Add(to);
                        mail.From = new MailAddress("player@mail.example");
                        mail.Subject = _msgFile.getMessage("EmailSubject");
                        mail.Body = t.emailBody();
                        mail.IsBodyHtml = true;
                        mail.BodyEncoding = Encoding.UTF8;

                        // Port 587 with EnableSsl uses an encrypted submission connection.
                        var smtpClient = new SmtpClient("smtp.mail.example")
                        {
                            Port = 587,
                            EnableSsl = true
                        };
                        // The mail account comes from config, beside the recipient.
                        var basicAuthenticationInfo =
                            new NetworkCredential(_sisConfig.getConfigValue("//startup//email_user"), _sisConfig.getConfigValue("//startup//email_password"));
                        smtpClient.Credentials = basicAuthenticationInfo;
                        smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;

                        try
                        {
                            smtpClient.Send(mail);
                            _msgFile.getMessage("EmailSendingMessage");
                            // The marker is deleted only after Send returns. If sending throws,
                            // the file remains and the next construction tries again.
                            File.Delete(regPath);
                        }
                        catch (Exception ex)
                        {
                            _msgFile.getMessage("MailSendingFailed");
                        }
                    }
                }
            });
        }


        private void completeSendMail(IAsyncResult ar)
        {
            ((SampleDelgate)ar.AsyncState).EndInvoke(ar);
        }
        #region Methods

        /// <summary>
        /// On reconnect, a remote id stored in the message file triggers Remote_SingleSetOff and is
        /// then cleared so it fires once. Open views close on every status change, whether
        /// connected or disconnected.
        /// </summary>
        private void Status()
        {
            var connectionModel = _containerProvider.Resolve<IConnectionModel>();
            var isBaseStationConneted = connectionModel.IsConnected;
            if (isBaseStationConneted && !string.IsNullOrEmpty(_msgFile.singleSetOffRemoteId))
            {
                connectionModel.SerialObject.Remote_SingleSetOff(_msgFile.singleSetOffRemoteId);
                _msgFile.singleSetOffRemoteId = string.Empty;
            }
            CloseAnyView();
            // Invoke blocks the calling thread until the UI thread has run the popup logic.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    // The flag is cleared while the box is shown, so further status changes during
                    // that time do not stack more boxes. It is re-armed only when Show returns a
                    // result other than None.
                    if (_canPopUpConnectivityChange)
                    {
                        _canPopUpConnectivityChange = false;
                        // The disconnected state shows the basestation-changed text, and the
                        // connected state shows the connected text.
                        _result = WPFMessageBox.Show(!isBaseStationConneted
                            ? BasestationChangedMessage
                            : _msgFile.getMessage("EnrollBasestationConnectedMessage"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                        if (_result != MessageBoxResult.None)
                        {
                            _canPopUpConnectivityChange = true;
                            _result = MessageBoxResult.None;
                        }
                    }
                }));
        }

        /// <summary>
        /// Removes only the first view in the control panel region, if that region exists, and then
        /// asks the child-window service to close its window.
        /// </summary>
        private void CloseAnyView()
        {
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                var region = _regionManager.Regions["CPRegionName"];
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
            }
            
            _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
        }


        /// <summary>
        /// Compares against the backing field, not the property. If SelectedLanguage was never read
        /// or set, the field is null, and any non-null configured locale counts as different. A
        /// null config locale always returns false.
        /// </summary>
        public bool IsSelectedLanguageDifferentFromConfigValue()
        {
            var configLocale = _sisConfig.getConfigValue("//startup//locale");
            return configLocale != null && configLocale != _selectedLanguage;
        }

        /// <summary>
        /// Builds the confirmation content for the chosen language and publishes it as a
        /// MessageBoxEvent; the subscriber of that event shows it.
        /// </summary>
        public void DisplayLanguageChangeConfirmationModal()
        {
            var updateSaveData = new DisplayAdminUpdateSaveData(_containerProvider);
            var param = updateSaveData.GetMessageBox(_selectedLanguage);

            _containerProvider.Resolve<IEventAggregator>().GetEvent<MessageBoxEvent>().Publish(param);
        }

        /// <summary>
        /// Reverts the selection to the configured locale. Raising SelectedLanguage makes bound
        /// controls move back to the configured value.
        /// </summary>
        public void SetLanguageToConfigValue()
        {
            _selectedLanguage = _sisConfig.getConfigValue("//startup//locale");
            RaisePropertyChanged("SelectedLanguage");
        }
        #endregion
    }
}
