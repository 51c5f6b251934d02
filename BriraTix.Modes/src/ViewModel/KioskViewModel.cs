/*
 * Drives a kiosk sign-in screen with two modes: ordinary users enter a last name and an ID that
 * are matched against the "UserList" collection, while administrators enter a password that
 * IAuthenticate checks. Most collaborators are resolved from the container when needed rather than
 * held as fields. Results and prompts go out as MessageEvent messages through the event
 * aggregator. Replies come back on MessageReplyEvent to a handler that subscribes just before the
 * prompt is published and unsubscribes on its first reply. A confirmed user is enrolled and the
 * shell navigates on, while a confirmed administrator turns self-service mode off and restarts the
 * player.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Modes.View;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace BriraTix.Modes.ViewModel
{
    public class KioskViewModel : ObservableObject, IKioskViewModel, INavigationAware
    {
        /// <summary>
        /// Reference layout width in pixels for the scale factors; on a 1280x1024 screen ScaleWidth
        /// is 1280 / 1920 ≈ 0.667.
        /// </summary>
        private const double RequiredWidth = 1920;
        /// <summary>
        /// Read once from config in the constructor; ToggleAdministratorLogin consults it to decide
        /// whether the badge button may reappear when admin mode ends.
        /// </summary>
        private readonly bool _badgeRegistrationEnabled;
        private readonly ICustomLogger _customLogger;
        private readonly ISimpleSoap _simpleSoap;
        private readonly IQuatetroRegistry _registry;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IMessages _sisMsg;
        private readonly IContainerProvider _containerProvider;
        private readonly ILocalizationService _localizationService;
        private bool _administratorLoginButtonImage;
        /// <summary>
        /// True while the screen is in administrator sign-in mode; flipped only by
        /// ToggleAdministratorLogin, and the label getters pick their message keys from it.
        /// </summary>
        private bool _adminLogin;
        private Visibility _authenticateCancelButtonVisible;
        private bool _authenticateUserIdPasswordBoxIsFocused;
        private bool _authenticateUserNameTextBoxIsFocused;
        private bool _authenticateUserNameTextBoxReadOnly;
        private string _authenticateUserNameTextBoxText;
        private Visibility _badgeRegistrationButtonVisibility;
        private string _facilitatorRequiredErrorMessage;
        /// <summary>
        /// Holds the raw config text; it is only localized and prefixed when LastRecordUploadedDate
        /// is read.
        /// </summary>
        private string _lastRecordUploadedDate;
        private Visibility _selfServiceRequireFacilitatorVisibility;
        /// <summary>
        /// The ID or password captured by Authenticate; HandleValidateUserMessageReply reuses it to
        /// look the user up again, so it must still hold the same value when the confirmation reply
        /// arrives.
        /// </summary>
        private string _studentNumber;
        private bool _isUpdateAvailable;

        public KioskViewModel(IContainerProvider containerProvider, IMessages sisMsg,
            ICustomLogger customLogger, IQuatetroConfig sisConfig, IQuatetroRegistry registry, ISimpleSoap simpleSoap,
            ILocalizationService localizationService)
        {
            _containerProvider = containerProvider;
            _sisMsg = sisMsg;
            _customLogger = customLogger;
            _simpleSoap = simpleSoap;
            _sisConfig = sisConfig;
            _registry = registry;
            _localizationService = localizationService;

            // Only "yes" in any casing enables badge sign-in, so "YES" shows the badge button and
            // "true" hides it.
            _badgeRegistrationEnabled =
                _sisConfig.getConfigValue("//training_module//show_barcode").Equals("yes",
                    StringComparison.InvariantCultureIgnoreCase);

            _lastRecordUploadedDate =
                _sisConfig.getConfigValue("//training_module//last_record_uploaded_date");
            _administratorLoginButtonImage = true;
            _badgeRegistrationButtonVisibility =
                _badgeRegistrationEnabled ? Visibility.Visible : Visibility.Hidden;

            // BeginInvoke queues the badge registration command on the current dispatcher, so it
            // runs after the constructor has returned, once the dispatcher processes its queue,
            // and not during construction.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            { containerProvider.Resolve<IBadgeRegistrationViewCommand>().Execute(null); }));

            // Written to the field directly, so no change notification is raised; the view sees it
            // when it first reads the binding.
            _authenticateUserNameTextBoxIsFocused = true;
            ShowLanguageListCommand = new DelegateCommand(ShowLanguageList);
            // ChangeUpdateVisibility stores each published flag in IsUpdateAvailable, which later
            // also decides whether the kiosk-exit restart installs updates.
            containerProvider.Resolve<IEventAggregator>()
                .GetEvent<UpdateAvailableEvent>()
                .Subscribe(ChangeUpdateVisibility);
        }

        public double ActualHeight
        {
            get { return SystemParameters.PrimaryScreenHeight; }
        }

        public double ActualWidth
        {
            get { return SystemParameters.PrimaryScreenWidth; }
        }

        /// <summary>
        /// For 1280x1024 this gives 1.25; ScaleHeight depends on it.
        /// </summary>
        public double AspectRatio
        {
            get { return ActualWidth / ActualHeight; }
        }

        public double ScaleWidth
        {
            get { return ActualWidth / RequiredWidth; }
        }

        /// <summary>
        /// Divides the real height by the height a 1920-wide design would have at this aspect
        /// ratio, rounded to whole pixels: 1280x1024 gives 1920 / 1.25 = 1536 and 1024 / 1536 ≈
        /// 0.667, while 1920x1080 gives 1080 / 1080 = 1.
        /// </summary>
        public double ScaleHeight
        {
            get { return ActualHeight / Math.Round(RequiredWidth / AspectRatio, 0, MidpointRounding.ToEven); }
        }

        public string PlayerFrameworkVersion
        {
            get { return _sisMsg.getMessage("PlayerFramework") + ": " + _registry.PlayerVersion; }
        }

        /// <summary>
        /// The getter returns a prefixed, localized string, but the setter stores a raw config
        /// date, so reading back never returns the value that was set.
        /// </summary>
        public string LastRecordUploadedDate
        {
            get
            {
                return _sisMsg.getMessage("LastRecordUploaded") + " " +
                       DisplayLocalizedDates.GenericDisplayDate(_lastRecordUploadedDate, _sisConfig, true);
            }
            set
            {
                _lastRecordUploadedDate = value;
                RaisePropertyChanged("LastRecordUploadedDate");
            }
        }

        /// <summary>
        /// Fills the message template's placeholder with a year range that starts at 2004 and ends
        /// at the current year on the local clock.
        /// </summary>
        public string CopyRightLine
        {
            get
            {
                string stringBeforeFormat = _sisMsg.getMessage("CreatorAboutCopyright");
                return string.Format(stringBeforeFormat, $"2004-{DateTime.Now.Year}");
            }
        }

        public string OnScreenKeyboardButtonToolTip
        {
            get { return _sisMsg.getMessage("LaunchOnScreenKeyboard"); }
        }

        public string AuthenticateInstructionErrorMessage
        {
            get { return _sisMsg.getMessage("IncorrectLastNameOrID"); }
        }

        public string AuthenticateButtonText
        {
            get { return _sisMsg.getMessage("SignIn"); }
        }

        /// <summary>
        /// The cancel button says "Cancel" in admin mode and "Reset" in user mode, because in admin
        /// mode it also leaves that mode (see ClearAuthenticationControls).
        /// </summary>
        public string AuthenticateCancelButtonText
        {
            get { return _sisMsg.getMessage(_adminLogin ? "Cancel" : "Reset"); }
        }

        public string AuthenticateUserNameLabelText
        {
            get { return _sisMsg.getMessage(_adminLogin ? "Username" : "UserLastName"); }
        }

        public bool AuthenticateUserNameTextBoxReadOnly
        {
            get { return _authenticateUserNameTextBoxReadOnly; }
            set
            {
                _authenticateUserNameTextBoxReadOnly = value;
                RaisePropertyChanged("AuthenticateUserNameTextBoxReadOnly");
            }
        }

        public bool AuthenticateUserNameTextBoxIsFocused
        {
            get { return _authenticateUserNameTextBoxIsFocused; }
            set
            {
                _authenticateUserNameTextBoxIsFocused = value;
                RaisePropertyChanged("AuthenticateUserNameTextBoxIsFocused");
            }
        }

        public string AuthenticateUserNameTextBoxText
        {
            get { return _authenticateUserNameTextBoxText; }
            set
            {
                _authenticateUserNameTextBoxText = value;
                RaisePropertyChanged("AuthenticateUserNameTextBoxText");
            }
        }

        public bool AuthenticateUserIdPasswordBoxIsFocused
        {
            get { return _authenticateUserIdPasswordBoxIsFocused; }
            set
            {
                _authenticateUserIdPasswordBoxIsFocused = value;
                RaisePropertyChanged("AuthenticateUserIdPasswordBoxIsFocused");
            }
        }

        public string AuthenticateUserIdLabelText
        {
            get { return _sisMsg.getMessage(_adminLogin ? "Password" : "EmployeeID"); }
        }

        public Visibility AuthenticateCancelButtonVisible
        {
            get { return _authenticateCancelButtonVisible; }
            set
            {
                _authenticateCancelButtonVisible = value;
                RaisePropertyChanged("AuthenticateCancelButtonVisible");
            }
        }

        public Visibility BadgeRegistrationButtonVisibility
        {
            get { return _badgeRegistrationButtonVisibility; }
            set
            {
                _badgeRegistrationButtonVisibility = value;
                RaisePropertyChanged("BadgeRegistrationButtonVisibility");
            }
        }

        /// <summary>
        /// The getter re-reads config and overwrites the field on every read, so a value assigned
        /// through the setter only raises the notification and is replaced on the next read. Only
        /// "yes" (lower-cased with the current culture) shows the notice; "no" and any other text
        /// collapse it.
        /// </summary>
        public Visibility SelfServiceRequireFacilitatorVisibility
        {
            get
            {
                switch (_sisConfig.getConfigValue("//training_module//selfservice_require_facilitator").ToLower())
                {
                    case "yes":
                        _selfServiceRequireFacilitatorVisibility = Visibility.Visible;
                        break;

                    case "no":
                        _selfServiceRequireFacilitatorVisibility = Visibility.Collapsed;
                        break;

                    default:
                        _selfServiceRequireFacilitatorVisibility = Visibility.Collapsed;
                        break;
                }

                return _selfServiceRequireFacilitatorVisibility;
            }
            set
            {
                _selfServiceRequireFacilitatorVisibility = value;
                RaisePropertyChanged("SelfServiceRequireFacilitatorVisibility");
            }
        }

        public string BadgeRegistrationButtonText
        {
            get { return _sisMsg.getMessage("ScanUserBadge"); }
        }

        public string BadgeRegistrationButtonToolTip
        {
            get { return _sisMsg.getMessage("ScanBadgeLogIn."); }
        }

        public string NewUserButtonText
        {
            get { return _sisMsg.getMessage("AddNewUser"); }
        }

        public string NewUserButtonToolTip
        {
            get { return _sisMsg.getMessage("AddUserLocalKiosk."); }
        }

        public string AdministratorLoginButtonText
        {
            get { return _sisMsg.getMessage(_adminLogin ? "UserLogin" : "AdminLogin"); }
        }

        public string AdministratorLoginButtonToolTip
        {
            get { return _sisMsg.getMessage(_adminLogin ? "AccessKioskUserLogin" : "AccessPlayerNormalMode."); }
        }

        public bool AdministratorLoginButtonImage
        {
            get { return _administratorLoginButtonImage; }
            set
            {
                _administratorLoginButtonImage = value;
                RaisePropertyChanged("AdministratorLoginButtonImage");
            }
        }

        public string SetFacilitatorButtonText
        {
            get { return _sisMsg.getMessage("SetFacilitator"); }
        }

        public string SetFacilitatorButtonToolTip
        {
            get { return _sisMsg.getMessage("SetDefaultFacilitatorKioskMode"); }
        }

        /// <summary>
        /// Fetched on first use and cached, so the text stays in the language that was active at
        /// that moment even after RefreshLanguage.
        /// </summary>
        private string FacilitatorRequiredErrorMessage
        {
            get
            {
                return _facilitatorRequiredErrorMessage ??
                       (_facilitatorRequiredErrorMessage = _sisMsg.getMessage("SingleFacilitatorRequiredError"));
            }
        }

        /// <summary>
        /// Shows the display name of the startup locale followed by " &gt;", e.g. as the label of
        /// the language picker link.
        /// </summary>
        public string CurrentLanguageText
        {
            get
            {
                return _localizationService.GetLanguageName(_sisConfig.StartupLocale) + " >";
            }
        }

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
        /// Each read of this and the following command properties builds a new DelegateCommand,
        /// unlike ShowLanguageListCommand, which is created once in the constructor.
        /// </summary>
        public ICommand AuthenticateButtonCommand
        {
            get { return new DelegateCommand<object>(Authenticate); }
        }

        public ICommand AdministratorLoginButtonCommand
        {
            get { return new DelegateCommand<object>(ToggleAdministratorLogin); }
        }

        public ICommand AuthenticateCancelButtonCommand
        {
            get { return new DelegateCommand<object>(ClearAuthenticationControls); }
        }

        /// <summary>
        /// Resolved from the container on each read; whether the same instance comes back depends
        /// on how the command is registered.
        /// </summary>
        public ICommand BadgeRegistrationButtonCommand
        {
            get { return _containerProvider.Resolve<IBadgeRegistrationViewCommand>(); }
        }

        public ICommand NewUserButtonCommand
        {
            get { return _containerProvider.Resolve<ISelfServiceNewUserViewCommand>(); }
        }

        public ICommand SetFacilitatorButtonCommand
        {
            get { return _containerProvider.Resolve<ISingleUserFacilitatorViewCommand>(); }
        }

        public ICommand OnScreenKeyboardButtonCommand
        {
            get { return new DelegateCommand(WindowHelper.LaunchVirtualKeyboard); }
        }

        public ICommand StartUpdateDownloaderCommand
        {
            get { return new DelegateCommand(StartUpdateDownloader); }
        }

        public ICommand StartAutomaticCourseUpdatesCommand
        {
            get { return new DelegateCommand(StartAutomaticCourseUpdates); }
        }

        public ICommand RestartAppCommand
        {
            get { return new DelegateCommand(RestartApp); }
        }

        public ICommand ShowLanguageListCommand { get; }

        /// <summary>
        ///     Sets the Manager Tunable for Automatic Course Downloads. Default Off
        /// </summary>
        public void CheckTunableForAutomaticCourseDownloads()
        {
            // The false argument is passed straight to the tunable command; any failure is logged
            // and swallowed so callers continue.
            try
            {
                _containerProvider.Resolve<IGetManagerTunableForAutomaticDownload>().Execute(false);
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        /// <summary>
        /// No error handling here, so an exception from the queue reaches whoever executes the
        /// command.
        /// </summary>
        private void StartAutomaticCourseUpdates()
        {
            _containerProvider.Resolve<IDownloadQueue>().Start();
        }

        private void StartUpdateDownloader()
        {
            var updaterTask = _containerProvider.Resolve<IUpdaterTask>();
            // restart: false starts the updater without restarting the player.
            updaterTask.Start(restart: false);
        }

        private void ChangeUpdateVisibility(bool isUpdateAvailable)
        {
            IsUpdateAvailable = isUpdateAvailable;
        }

        /// <summary>
        /// Opens the language picker as a child window, preselecting the current startup locale and
        /// routing its Applied event to RefreshLanguage; any exception while building or showing it
        /// is logged and the picker is not shown.
        /// </summary>
        private void ShowLanguageList()
        {
            try
            {
                var view = _containerProvider.Resolve<ShowLanguageListView>();
                view.Height = 250;
                view.Width = 400;
                var viewmodel = (IShowLanguageListViewModel)view.DataContext;
                viewmodel.SelectedLanguage = _sisConfig.StartupLocale;
                viewmodel.Applied += RefreshLanguage;
                var title = _sisMsg.getMessage("ChooseLanguage");
                var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                showChildWindow.InitializeChildWindow(_containerProvider, 250, 400, true, WindowStyle.SingleBorderWindow,
                    title, "BriraTix.Shell;component/Images/Icons-48/globe-48.png");
                showChildWindow.SetView(view);
                showChildWindow.PopupChildWindow(true);
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        /// <summary>
        /// Order matters: the message locale changes first so the getters re-read by
        /// RefreshViewText return text in the new language; course titles and the localization
        /// service follow.
        /// </summary>
        public void RefreshLanguage(string language)
        {
            _sisMsg.ChangeDefaultLocale(language);
            RefreshViewText();
            RefreshCourseTitles(language);
            _localizationService.ChangeLanguage(language);
        }

        /// <summary>
        /// An empty or null locale falls back to the startup locale. For every enabled course
        /// outside "Company Specific", the built-in course with the same code (case-insensitive)
        /// supplies the name for that locale, or failing that the name for the course's own default
        /// locale. If no name is found, the item keeps its current title.
        /// </summary>
        public void RefreshCourseTitles(string loc = "")
        {
            var locale = loc;
            if (string.IsNullOrEmpty(loc))
            {
                locale = _sisConfig.StartupLocale;
            }

            var courses = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<Icourse_config>>("BuiltInCourseList");

            // Enumerates the default collection view, so any filter applied to that view also
            // limits which courses are retitled.
            foreach (IMenuCourseItem item in System.Windows.Data.CollectionViewSource.GetDefaultView(_containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IMenuCourseItem>>("AllTree")))
            {
                if (item.CourseEnabled && item.CourseTopName != "Company Specific")
                {
                    string currentName = "";

                    // Several built-in courses can share a code; a later match with a locale entry
                    // overwrites the name, and the default-locale fallback runs only while no name
                    // has been found yet.
                    var course = courses.Where(c => c.Code.Equals(item.CourseId, StringComparison.InvariantCultureIgnoreCase));
                    foreach (var c in course)
                    {
                        foreach (ILocaleConfigs x in c.Configs.Cast<ILocaleConfigs>().Where(x => x.Locale == locale))
                        {
                            currentName = x.Name;
                        }

                        if (string.IsNullOrEmpty(currentName))
                        {
                            foreach (ILocaleConfigs x in c.Configs.Cast<ILocaleConfigs>().Where(x => x.Locale == c.DefaultLocale))
                            {
                                currentName = x.Name;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(currentName))
                        item.CourseName = currentName;
                }
            }
        }

        /// <summary>
        /// Raising these names makes bindings re-read the message-backed getters after a language
        /// or mode change.
        /// </summary>
        public void RefreshViewText()
        {
            RaisePropertyChanged("NewUserButtonText");
            RaisePropertyChanged("NewUserButtonToolTip");
            RaisePropertyChanged("SetFacilitatorButtonText");
            RaisePropertyChanged("SetFacilitatorButtonToolTip");
            RaisePropertyChanged("AdministratorLoginButtonText");
            RaisePropertyChanged("AdministratorLoginButtonToolTip");
            RaisePropertyChanged("AuthenticateUserNameLabelText");
            RaisePropertyChanged("AuthenticateUserIdLabelText");
            RaisePropertyChanged("AuthenticateButtonText");
            RaisePropertyChanged("AuthenticateCancelButtonText");
            RaisePropertyChanged("BadgeRegistrationButtonText");
            RaisePropertyChanged("CopyRightLine");
            RaisePropertyChanged("LastRecordUploadedDate");
            RaisePropertyChanged("OnScreenKeyboardButtonToolTip");
            RaisePropertyChanged("CurrentLanguageText");

            // In admin mode the read-only name box shows the localized word for administrator, so
            // it is rewritten in the new language.
            if (_adminLogin)
                AuthenticateUserNameTextBoxText = _sisMsg.getMessage("Administrator");
        }

        public void UpdateKioskView()
        {
            // Goes through the setter so the formatted date is re-read by the view; the config is
            // resolved again rather than using the _sisConfig field.
            LastRecordUploadedDate = _containerProvider.Resolve<IQuatetroConfig>()
                .getConfigValue("//training_module//last_record_uploaded_date");
        }

        /// <summary>
        /// When the config value is "Yes" (any casing) and no user in "UserList" is a facilitator,
        /// publishes a warning, clears the name box and marks the key event handled so the key
        /// never reaches the control. Otherwise the key passes through untouched; errors are
        /// logged.
        /// </summary>
        public void CheckFacilitatorRequired(KeyEventArgs e)
        {
            try
            {
                if (_sisConfig.getConfigValue("//training_module//selfservice_require_facilitator")
                    .Equals("Yes", StringComparison.InvariantCultureIgnoreCase))
                {
                    var facilitator =
                        _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UserList").FirstOrDefault(p => p.IsFacilitator);
                    if (facilitator == null)
                    {
                        var messageEvent = _containerProvider.Resolve<IEventAggregator>().GetEvent<MessageEvent>();
                        var message = new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = FacilitatorRequiredErrorMessage,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Warning
                        };
                        messageEvent.Publish(message);

                        AuthenticateUserNameTextBoxText = "";
                        e.Handled = true;
                    }
                }
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        public void Authenticate(object parameter)
        {
            var evtAgg = _containerProvider.Resolve<IEventAggregator>();
            try
            {
                // The parameter is either a user record, for a sign-in that skips typing, or the
                // PasswordBox; any other type fails the cast and lands in the catch below.
                var dbUser = parameter as IDbUser;
                if (dbUser != null)
                {
                    _studentNumber = dbUser.StudentNumber;
                    // Written to the field, not the property, so the name box is not notified of
                    // this name.
                    _authenticateUserNameTextBoxText = dbUser.LastName;
                }
                else
                {
                    // The box is cleared as soon as its text is read, so a failed attempt leaves
                    // it empty.
                    _studentNumber = ((System.Windows.Controls.PasswordBox)parameter).Password;
                    ((System.Windows.Controls.PasswordBox)parameter).Password = string.Empty;
                }

                // A read-only name box marks admin mode; ToggleAdministratorLogin sets both
                // together.
                if (AuthenticateUserNameTextBoxReadOnly)
                {
                    if (_containerProvider.Resolve<IAuthenticate>().performAuthentication(_studentNumber,
                                AuthenticateUserNameTextBoxText))
                    {
                        // The download state only chooses which help text the exit prompt shows;
                        // HandleExitKioskModeMessageReply cancels any download if the user agrees.
                        bool isDownloading =
                            _containerProvider.Resolve<IDownloadContentPlayerCommand>().IsContentPlayerDownloading();
                        // Subscribing before publishing ensures the reply reaches the handler,
                        // which unsubscribes itself on the first reply.
                        evtAgg.GetEvent<MessageReplyEvent>().Subscribe(HandleExitKioskModeMessageReply);
                        var messageEvent = evtAgg.GetEvent<MessageEvent>();
                        var message = new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = (_sisMsg.getMessage(
                                isDownloading ? "SelfServiceModeOffHelpContentPlayer" : "SelfServiceModeOffHelp")) ?? ""
                            ,
                            MessageBoxButton = MessageBoxButton.YesNo,
                            MessageBoxImage = MessageBoxImage.Question
                        };
                        messageEvent.Publish(message);
                        // Leaves admin mode and clears the fields right away, before and whatever
                        // the reply turns out to be.
                        ToggleAdministratorLogin(parameter);
                    }
                    else
                    {
                        var messageEvent = evtAgg.GetEvent<MessageEvent>();
                        var message = new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = _sisMsg.getMessage("IncorrectUsernameOrPassword"),
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Error
                        };
                        messageEvent.Publish(message);
                        AuthenticateUserIdPasswordBoxIsFocused = true;
                        _customLogger.Log("QUATETRO tracker -- Invalid Password Entered for Administrator Account.",
                            Category.General, Priority.Low, this.GetType());
                    }
                }
                else
                {
                    // Last names match ignoring case in the current culture, IDs must match
                    // exactly: "smith" finds "Smith", but "ab12" does not find "AB12". The first
                    // match wins.
                    var dbUserFromDb =
                        _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UserList")
                            .FirstOrDefault(
                                p =>
                                    p.LastName.Equals(AuthenticateUserNameTextBoxText,
                                        StringComparison.CurrentCultureIgnoreCase) &&
                                    p.StudentNumber.Equals(_studentNumber, StringComparison.CurrentCulture));


                    if (dbUserFromDb == null)
                    {
                        var messageEvent = evtAgg.GetEvent<MessageEvent>();
                        var message = new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = AuthenticateInstructionErrorMessage,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Error
                        };
                        messageEvent.Publish(message);
                        AuthenticateUserIdPasswordBoxIsFocused = true;
                        _customLogger.Log("QUATETRO tracker -- Unable to Find User. LastName:" +
                                          AuthenticateUserNameTextBoxText,
                            Category.General, Priority.Low, this.GetType());
                    }
                    else
                    {
                        // Nothing is signed in yet; the user must confirm their identity, and
                        // HandleValidateUserMessageReply does the rest.
                        evtAgg.GetEvent<MessageReplyEvent>().Subscribe(HandleValidateUserMessageReply);
                        var messageEvent = evtAgg.GetEvent<MessageEvent>();
                        var message = new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage =
                                $"{_sisMsg.getMessage("PleaseConfirmYouAre")} {dbUserFromDb.FirstName} {dbUserFromDb.LastName} ({dbUserFromDb.StudentNumber}).",
                            MessageBoxButton = MessageBoxButton.YesNo,
                            MessageBoxImage = MessageBoxImage.Question
                        };
                        messageEvent.Publish(message);
                    }
                }
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        private void RestartApp()
        {
            var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            var sisRoles = _containerProvider.Resolve<IQuatetroRoles>();
            // Administrators restart immediately with updates; everyone else gets an
            // authentication popup instead.
            if (sisRoles.hasRole(RoleTypes.Admin))
            {
                showChildWindow.CloseChildWindow(_containerProvider);
                RestartUtils.RestartPlayerWithUpdates(true, true);
            }
            else
            {
                // No restart happens in this branch; the authentication view is loaded into
                // "CPRegionName" and RestartAppCommand is recorded in SelectedCommand before the
                // popup shows.
                showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true,
                    WindowStyle.SingleBorderWindow);
                var regionManager = _containerProvider.Resolve<IRegionManager>();
                var cpRegion = regionManager.Regions["CPRegionName"];
                var viewAuth = _containerProvider.Resolve<IViewAuthentication>();
                viewAuth.LoadAuthentication(cpRegion, _containerProvider, true);
                _sisMsg.SelectedCommand = RestartAppCommand;
                showChildWindow.PopupChildWindow(false);
            }
        }

        private void HandleExitKioskModeMessageReply(IMessageReply obj)
        {
            // Unsubscribing first limits this handler to one reply, including a "No".
            _containerProvider.Resolve<IEventAggregator>()
                .GetEvent<MessageReplyEvent>()
                .Unsubscribe(HandleExitKioskModeMessageReply);
            if (obj.MessageBoxResult == MessageBoxResult.Yes)
            {
                // Turns self-service mode off, flags a restart and hides both keyboards before
                // restarting; the restart installs updates only when IsUpdateAvailable is set.
                _containerProvider.Resolve<IDownloadContentPlayerCommand>().CancelDownload();
                var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
                sisConfig.UpdateConfigValue("//training_module//selfservice_mode", "no");
                sisConfig.IsRestart = "Yes";
                WindowHelper.HideVirtualKeyboard();
                WindowHelper.HideOnScreenKeyboard();

                var currentLocale = _sisConfig.StartupLocale;
                // The startup locale is set to the configured default before the restart and the
                // previous one is kept for rollback.
                _sisConfig.StartupLocale = _sisConfig.getConfigValue("//startup//gbt_default_locale");   // Change back to default
                if (!RestartUtils.RestartPlayerWithUpdates(IsUpdateAvailable, false))
                {
                    // If the restart reports failure, the mode, restart flag and locale go back to
                    // what they were, so the kiosk stays in self-service mode.
                    sisConfig.UpdateConfigValue("//training_module//selfservice_mode", "yes");
                    sisConfig.IsRestart = "No";
                    _sisConfig.StartupLocale = currentLocale; // Change back to whatever it was before
                }
            }
        }

        private void HandleValidateUserMessageReply(IMessageReply obj)
        {
            // Unsubscribes before handling so only this one reply is processed.
            _containerProvider.Resolve<IEventAggregator>().GetEvent<MessageReplyEvent>().Unsubscribe(HandleValidateUserMessageReply);
            try
            {
                if (obj.MessageBoxResult == MessageBoxResult.Yes)
                {
                    _customLogger.Log("QUATETRO tracker -- User Validated Identity. LastName:" + AuthenticateUserNameTextBoxText, Category.General, Priority.Low, this.GetType());
                    // Finds the user again with the same rules Authenticate used, relying on the
                    // name box and _studentNumber being unchanged since the prompt.
                    var dbUser = _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UserList").FirstOrDefault(p => p.LastName.Equals(AuthenticateUserNameTextBoxText, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber.Equals(_studentNumber, StringComparison.CurrentCulture));
                    // Clearing the enrolled list first leaves the confirmed user as the only
                    // enrolled user.
                    _containerProvider.Resolve<System.Collections.ObjectModel.ObservableCollection<IDbUser>>("UsersEnrolledList").Clear();
                    _containerProvider.Resolve<IEnrollMouseUserCommand>().Execute(dbUser);

                    bool isCloud = false;
                    bool proxyStatus;
                    bool lmsServerStatus;
                    CheckNetConnectivity(_simpleSoap.Protocol, _simpleSoap.Url, _simpleSoap.Proxy, _simpleSoap.ProxyPort,
                        _simpleSoap.ProxyUserID, _simpleSoap.ProxyPassword, out proxyStatus, out lmsServerStatus, out isCloud);

                    // isCloud receives CheckNetConnectivity's last output, which is true only when
                    // the request to the server succeeded; a reachable server leads to
                    // KioskSyncView with signin=true, an unreachable one to MyCoursesView.
                    if (isCloud)
                    {
                        _containerProvider.Resolve<IRegionManager>().RequestNavigate("ShellRegion",
                            new System.Uri("KioskSyncView?signin=true", System.UriKind.Relative));
                    }
                    else
                    {
                        _containerProvider.Resolve<IRegionManager>().RequestNavigate("ShellRegion",
                        new System.Uri("MyCoursesView", System.UriKind.Relative));
                    }

                }

                // Runs after both Yes and No, resetting the name box for the next person.
                AuthenticateUserNameTextBoxIsFocused = true;
                AuthenticateUserNameTextBoxText = string.Empty;
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }
        }

        public bool CheckNetConnectivity(string protocol, string lmsUrl, string proxyUrl, string proxyPort,
            string proxyUserId, string proxyPassword, out bool isProxyConnected, out bool isRemoteServer,
            out bool isConnectedToInternet)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(new Uri(protocol + "://" + lmsUrl));
                request.Method = "POST";
                request.ContentLength = 0;
                // This sets the process-wide connection limit on every call, not just for this
                // request.
                ServicePointManager.DefaultConnectionLimit = 40;

                // A proxy is configured only when both address and port are non-empty, and it is
                // always addressed with the http scheme.
                if (!string.IsNullOrEmpty(proxyUrl) && !string.IsNullOrEmpty(proxyPort))
                {
                    var uriPath = new Uri("http://" + proxyUrl + ":" + proxyPort);
                    var myProxy = new WebProxy
                    {
                        Address = uriPath,
                        Credentials = new NetworkCredential(proxyUserId, proxyPassword)
                    };
                    request.Proxy = myProxy;
                }

                // Credentials are applied to whatever proxy the request ends up with, including
                // the default one when none was configured above.
                request.Proxy.Credentials = new NetworkCredential(proxyUserId, proxyPassword);
                var response = (HttpWebResponse)request.GetResponse();
                isConnectedToInternet = true;
                isProxyConnected = true;
                isRemoteServer = true;
                response.Close();
                return true;
            }
            catch (Exception exception)
            {
                _customLogger.LogException(exception);
            }

            isConnectedToInternet = false;
            isProxyConnected = false;
            isRemoteServer = false;
            return false;
        }

        /// <summary>
        /// Expects the PasswordBox as parameter; in admin mode it also leaves that mode, which
        /// clears the fields again.
        /// </summary>
        private void ClearAuthenticationControls(object parameter)
        {
            ((System.Windows.Controls.PasswordBox)parameter).Password = string.Empty;
            AuthenticateUserNameTextBoxText = string.Empty;
            AuthenticateUserNameTextBoxIsFocused = true;
            if (AuthenticateUserNameTextBoxReadOnly)
                ToggleAdministratorLogin(parameter);
        }

        private void ToggleAdministratorLogin(object parameter)
        {
            // Both fields are cleared before the mode flips, so no typed value carries over
            // between modes.
            AuthenticateUserNameTextBoxText = string.Empty;
            ((System.Windows.Controls.PasswordBox)parameter).Password = string.Empty;
            _adminLogin = !_adminLogin;
            if (_adminLogin)
            {
                // RefreshViewText runs after the flag flips so the labels switch to the admin
                // keys; the read-only name box set below is what Authenticate uses to take the
                // admin path.
                RefreshViewText();
                AuthenticateUserNameTextBoxText = _sisMsg.getMessage("Administrator");
                AdministratorLoginButtonImage = false;
                AuthenticateUserNameTextBoxReadOnly = true;
                AuthenticateUserIdPasswordBoxIsFocused = true;
                // Badge sign-in is hidden in admin mode and shown again on leaving only when
                // config enables it.
                BadgeRegistrationButtonVisibility = Visibility.Hidden;
            }
            else
            {
                RefreshViewText();
                AdministratorLoginButtonImage = true;
                AuthenticateUserNameTextBoxReadOnly = false;
                AuthenticateUserNameTextBoxIsFocused = true;
                if (_badgeRegistrationEnabled)
                    BadgeRegistrationButtonVisibility = Visibility.Visible;
            }
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            try
            {
                // Each arrival refreshes the upload date and re-runs the badge registration
                // command; any exception is swallowed without logging.
                UpdateKioskView();
                _containerProvider.Resolve<IBadgeRegistrationViewCommand>().Execute(null);
            }
            catch
            {
                // ignored
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this instance for every navigation to the view, so
            // state such as _adminLogin survives between visits.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
