/*
 * Backs a kiosk screen where a signed-in user picks assignments, a playlist, a learning plan or
 * single courses, then plays the resulting activity rows. Loading checks connectivity and runs a
 * fixed chain of Set* steps. These steps read container-registered shared collections, enroll
 * courses through injected commands and rebuild MyCourseItems last. Assigned plans come from the
 * REST service and are matched to stored, non-expired plans. Locale helpers choose the shown
 * language and each course's locale and duration. Launching a course, the pass/fail event and
 * LastCourse update the rows and sign out when nothing is left.
 */
using Alchemy.RestApi.Interfaces;
using Alchemy.RestApi.Models;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Kiosk.CompositeEvents;
using BriraTix.Kiosk.Model;
using BriraTix.Kiosk.View;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Action = System.Action;
using LearningPlan = Alchemy.Player.Domain.LearningPlan;
using Category = BriraTix.Core.Interface.Category;

namespace BriraTix.Kiosk.ViewModel;

/// <summary>
/// KeepAlive below returns false, so Prism region navigation drops this view model with its view
/// instead of keeping it.
/// </summary>
public class MyCoursesViewModel : ObservableObject, IMyCoursesViewModel, IRegionMemberLifetime
{
    #region Private and Public Variables
    /// <summary>
    /// The design width that ScaleWidth and ScaleHeight divide by; the layout is scaled against a
    /// 1920-pixel-wide reference at the screen's own aspect ratio.
    /// </summary>
    private const double RequiredWidth = 1920;
    /// <summary>
    /// Read once in the constructor. When true, a taken but failed course counts as not taken,
    /// FindNextAvailableCourse offers it again, and HandleCoursePassFail ties CourseFinalized to
    /// passing.
    /// </summary>
    private readonly bool _allowRetakes;
    /// <summary>
    /// Assigned learning plan names longer than this are cut to 60 characters and get "..."
    /// appended, so the shown label is at most 63 characters.
    /// </summary>
    private const int MaxLength = 60;
    private readonly ICustomLogger _customLogger;
    private readonly IEventAggregator _eventAggregator;
    private readonly IQuatetroConfig _sisConfig;
    private readonly IMessages _sisMsg;
    private readonly IDbLearningPlans _dbLearningPlans;
    private readonly IEnrollCourseCommand _enrollCourseCommand;
    private readonly INetConnection _netConnection;
    private readonly IRemoveEnrolledCourseCommand _removeEnrolledCourseCommand;
    private readonly IRemoveEnrolledUserCommand _removeEnrolledUserCommand;
    private readonly TimeFormatHelper _timeFormatHelper;
    private readonly IContainerProvider _containerProvider;
    private readonly IRestUser _restUser;
    private readonly ITokenManager _tokenManager;
    private readonly IRestClient _restClient;
    private readonly IAuthenticate _authenticate;
    public ObservableCollection<PlaylistItem> PlaylistItems { get; set; }
    public ObservableCollection<PlaylistItem> LearningPlanItems { get; set; }
    public ObservableCollection<CourseItem> CourseExpanderItems { get; set; }
    public ObservableCollection<MyCourseItem> MyCourseItems { get; set; }
    /// <summary>
    /// Overwritten by both GetAssignedLearningPlans and SetLearningPlanItems.
    /// GetLearningPlanRequirements reads whichever list was assigned last, so
    /// GetAssignedLearningPlans refills it just before matching subscriptions.
    /// </summary>
    public ObservableCollection<LearningPlan> LearningPlans { get; set; }
    public ObservableCollection<LearningPlan> AssignedLearningPlans { get; set; }

    private Visibility _allCoursesExpanderVisibility;
    private string _estimatedDurationTextBlockText;
    private string _facilitatorNameTextBlockText;
    private string _localeComboBoxSelectedValue;
    private bool _myPlaylistDockPanelIsEnabled;
    private string _myPlaylistNameTextBlockText;

    /// <summary>
    /// True after a playlist or learning plan button was used. SetMyCourses checks it to clear that
    /// enrollment before single courses are added, and the playlist handlers check it to deselect
    /// single-course toggles only on the first switch.
    /// </summary>
    private bool _playlistSelected;
    private bool _assignmentsSelected;
    private string _assignmentsCount;
    /// <summary>
    /// False while LoadKioskMode runs; PlayCurrentCourse ignores clicks until it is true again.
    /// Without a container provider the constructor sets it true at once.
    /// </summary>
    private bool _didLoadView = false;
    private string _userNameTextBlockText;

    /// <summary>
    /// Tree of every non-expired learning plan, built by SetLearningPlanItems. SetEnrolledParents
    /// and ResetEnrolledParents walk it.
    /// </summary>
    private ObservableCollection<object> _learningPlanTreeCollection;
    /// <summary>
    /// Tree built from only the user's active assignments by GetAssignedLearningPlans.
    /// SetMyCourseItems treats a null value as an empty tree.
    /// </summary>
    private ObservableCollection<object> _assignedLearningPlanTreeCollection;

    private bool _isAllPlaybookCourses;

    private bool _noConnectionVisible;

    private bool _isLoading;

    #endregion

    #region Constructor
    /// <summary>
    /// Stores the dependencies, reads the retake setting, then subscribes to four events and loads
    /// everything synchronously. With a null container provider it stops before subscribing or
    /// loading and marks the view as loaded, so nothing that resolves from the container runs.
    /// </summary>
    public MyCoursesViewModel(IContainerProvider containerProvider,
                              IMessages msgFile,
                              IQuatetroConfig sisConfig,
                              ICustomLogger customLogger,
                              IEventAggregator eventAggregator,
                              IDbLearningPlans dbLearningPlans,
                              IEnrollCourseCommand enrollCourseCommand,
                              IRemoveEnrolledCourseCommand removeEnrolledCourseCommand,
                              IRemoveEnrolledUserCommand removeEnrolledUserCommand,
                              INetConnection netConnection,
                              IRestUser restUser,
                              IAuthenticate authenticate,
                              ITokenManager tokenManager)
    {
        _containerProvider = containerProvider;
        _eventAggregator = eventAggregator;
        _sisMsg = msgFile;
        _customLogger = customLogger;
        _sisConfig = sisConfig;
        _dbLearningPlans = dbLearningPlans;
        _enrollCourseCommand = enrollCourseCommand;
        _netConnection = netConnection;
        _removeEnrolledCourseCommand = removeEnrolledCourseCommand;
        _removeEnrolledUserCommand = removeEnrolledUserCommand;
        // A private helper instance keeps the running estimated total. The selection handlers
        // reset it, add to it or subtract from it, and SetEstimatedTime reads it.
        _timeFormatHelper = new TimeFormatHelper(_customLogger, _sisMsg);
        _playlistSelected = false;
        _assignmentsSelected = true; //Set to true by default
        _restUser = restUser;
        _authenticate = authenticate;
        _tokenManager = tokenManager;

        LocaleComboBoxItems = new ObservableCollection<KeyValuePair<string, string>>();
        // Only the text "yes", in any letter case, turns retakes on; any other configured value
        // leaves them off.
        _allowRetakes = _sisConfig
            .getConfigValue(@"//training_module//kiosk_allow_retakes")
            .Equals("yes", StringComparison.InvariantCultureIgnoreCase);

        _myPlaylistDockPanelIsEnabled = true;

        if (_containerProvider == null)
        {
            _didLoadView = true;
            return;
        }

        // A sign-in refresh reruns the whole load sequence.
        _eventAggregator
            .GetEvent<KioskModeSignInRefreshEvent>()
            .Subscribe(RefreshKioskMode);

        // After courses are enrolled elsewhere, the locale list, selected locale, rows and
        // estimated time are rebuilt.
        _eventAggregator
            .GetEvent<UpdateMyCoursesEvent>()
            .Subscribe(SetAfterEnrollingCourses);

        // Durations published by other parts are added to the running estimate without rebuilding
        // rows.
        _eventAggregator
            .GetEvent<UpdateCourseDurationEvent>()
            .Subscribe(AddEstimatedTime);

        // A MyCourseItem published on this event is launched the same way as a clicked row.
        _eventAggregator
            .GetEvent<ChildAssignmentSelectedEvent>()
            .Subscribe(LaunchCourse);

        LoadKioskMode();
    }
    #endregion

    #region ViewModel Calls
    public double ActualHeight => SystemParameters.PrimaryScreenHeight;
    public double ActualWidth => SystemParameters.PrimaryScreenWidth;
    public double AspectRatio => ActualWidth / ActualHeight;
    public double ScaleWidth => ActualWidth / RequiredWidth;
    /// <summary>
    /// ScaleHeight compares the screen height with the height a 1920-wide layout would have at the
    /// screen's ratio. On a 1280x1024 screen, AspectRatio is 1.25, 1920/1.25 is 1536, and
    /// ScaleHeight is 1024/1536, about 0.667. This matches ScaleWidth, 1280/1920.
    /// </summary>
    public double ScaleHeight => ActualHeight / Math.Round(RequiredWidth / AspectRatio, 0, MidpointRounding.ToEven);
    public ObservableCollection<KeyValuePair<string, string>> LocaleComboBoxItems { get; }
    /// <summary>
    /// Setting this value pushes the resolved locale into every enrolled course and rebuilds the
    /// rows, except when there is no container. SetSelectedLocale assigns it, so that call already
    /// rebuilds the rows once before any SetMyCourseItems call that follows.
    /// </summary>
    public string LocaleComboBoxSelectedValue
    {
        get => _localeComboBoxSelectedValue;
        set
        {
            _localeComboBoxSelectedValue = value;
            RaisePropertyChanged(nameof(LocaleComboBoxSelectedValue));

            if (_containerProvider != null)
            {
                SetEnrolledCourseLocale();
                SetMyCourseItems();
            }

            // True only with a chosen locale and every row of type "SCB". All() on an empty list
            // is true, so a non-null locale with no rows also gives true, while a null
            // MyCourseItems gives false.
            IsAllPlaybookCourses = _localeComboBoxSelectedValue != null && MyCourseItems?.All(x => x.CourseType == "SCB") == true;
        }
    }

    /// <summary>
    /// Visible when at least one self-service learning plan was found by SetLearningPlanItems;
    /// LearningPlanItems must have been built before this is read.
    /// </summary>
    public Visibility HasValidLearningPlans => LearningPlanItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;

    public string AssignmentsCount
    {
        get => _assignmentsCount;
        set
        {
            _assignmentsCount = value;
            RaisePropertyChanged(nameof(AssignmentsCount));
        }
    }

    public Visibility AllCoursesExpanderVisibility
    {
        get => _allCoursesExpanderVisibility;
        private set
        {
            _allCoursesExpanderVisibility = value;
            RaisePropertyChanged(nameof(AllCoursesExpanderVisibility));
        }
    }

    public string UserNameTextBlockText
    {
        get => _userNameTextBlockText;
        set
        {
            _userNameTextBlockText = value;
            RaisePropertyChanged(nameof(UserNameTextBlockText));
        }
    }

    public string MyPlaylistNameTextBlockText
    {
        // Assigning null, as the selection handlers do, shows the "NoPlaylist" message rather than
        // an empty caption.
        get => _myPlaylistNameTextBlockText ?? _sisMsg.getMessage("NoPlaylist");
        set
        {
            _myPlaylistNameTextBlockText = value;
            RaisePropertyChanged(nameof(MyPlaylistNameTextBlockText));
        }
    }

    public string FacilitatorNameTextBlockText
    {
        // Shows the "none" message until SetFacilitatorText finds a facilitator.
        get => _facilitatorNameTextBlockText ?? _sisMsg.getMessage("none");
        set
        {
            _facilitatorNameTextBlockText = value;
            RaisePropertyChanged(nameof(FacilitatorNameTextBlockText));
        }
    }

    public string EstimatedDurationTextBlockText
    {
        get => _estimatedDurationTextBlockText ?? string.Empty;
        set
        {
            _estimatedDurationTextBlockText = value;
            RaisePropertyChanged(nameof(EstimatedDurationTextBlockText));
        }
    }

    /// <summary>
    /// Set by LaunchCourse; HandleCoursePassFail and LastCourse read it and expect a course to have
    /// been launched first.
    /// </summary>
    public MyCourseItem CurrentCourse { get; set; }
    /// <summary>
    /// Counts rows the user can still take: every untaken row, plus taken but failed rows when
    /// retakes are on. For rows untaken, taken-failed and taken-passed, the count is 1 without
    /// retakes and 2 with them. LastCourse signs out when it reaches 0.
    /// </summary>
    public int NumberOfCoursesNotTaken
    {
        get
        {
            int numberOfCoursesNotTaken = 0;
            foreach (var courseItem in MyCourseItems)
            {
                if (!courseItem.CourseTaken)
                {
                    numberOfCoursesNotTaken++;
                    continue;
                }

                if ((courseItem.CoursePassed == false) && _allowRetakes)
                {
                    numberOfCoursesNotTaken++;
                }
            }

            return numberOfCoursesNotTaken;
        }

    }

    public bool MyPlaylistDockPanelIsEnabled
    {
        get => _myPlaylistDockPanelIsEnabled;
        set
        {
            _myPlaylistDockPanelIsEnabled = value;
            RaisePropertyChanged(nameof(MyPlaylistDockPanelIsEnabled));
        }
    }

    public bool KeepAlive
    {
        get
        {
            return false;
        }
    }

    public bool NoConnectionVisible
    {
        get => _noConnectionVisible;
        set
        {
            _noConnectionVisible = value;
            RaisePropertyChanged(nameof(NoConnectionVisible));
        }
    }

    public bool AssignmentsSelected
    {
        get => _assignmentsSelected;
        set
        {
            _assignmentsSelected = value;
            RaisePropertyChanged(nameof(AssignmentsSelected));
        }
    }

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }

    public bool IsAllPlaybookCourses
    {
        get => _isAllPlaybookCourses;
        set
        {
            _isAllPlaybookCourses = value;
            RaisePropertyChanged(nameof(IsAllPlaybookCourses));
        }
    }

    /// <summary>
    /// Each read of these properties builds a new DelegateCommand; buttons that take a parameter
    /// receive the clicked control.
    /// </summary>
    public ICommand LogoutButtonCommand => new DelegateCommand(Logout);
    public ICommand PlaylistButtonCommand => new DelegateCommand<object>(SetMyPlaylist);
    public ICommand LearningPlanButtonCommand => new DelegateCommand<object>(SetMyLearningPlan);
    public ICommand CoursesButtonCommand => new DelegateCommand<object>(SetMyCourses);
    public ICommand PlayButtonCommand => new DelegateCommand<object>(PlayCurrentCourse);
    public ICommand AssignmentsButtonCommand => new DelegateCommand<object>(SetMyAssignments);
    public ICommand CheckAssignmentsMouseUpCommand => new DelegateCommand(CheckAssignmentsMouseUp);

    #endregion

    /// <summary>
    /// Writes the backing field, so no AssignmentsSelected change is raised.
    /// GetAssignedLearningPlans must run first, because SetEnrolledAssignmentParents walks the tree
    /// that it builds.
    /// </summary>
    private void SetAssignments()
    {
        _assignmentsSelected = true;
        MyPlaylistNameTextBlockText = _sisMsg.getMessage("AllAssignedActivities");
        GetAssignedLearningPlans();
        SetEnrolledAssignmentParents();
    }

    /// <summary>
    /// The event carries a bool that is not used; any publish reloads the view.
    /// </summary>
    private void RefreshKioskMode(bool unusedButRequiredDueToPrismVersion)
    {
        LoadKioskMode();
    }

    /// <summary>
    /// Full reload. Playlists, learning plans, the course registry and the all-courses list come
    /// first. Next come the user name, assignments and facilitator, then the locale list and
    /// selected locale, which read the enrolled courses, and finally the rows.
    /// </summary>
    private void LoadKioskMode()
    {
        _didLoadView = false;
        _myPlaylistDockPanelIsEnabled = true;

        bool isConnected = _netConnection.CheckNetConnectivity();
        // The check result is stored on the config object, and the value of that assignment,
        // negated, drives the banner. Offline stores false and shows the banner.
        NoConnectionVisible = !(_sisConfig.IsConnectedToInternet = isConnected);

        SetPlaylistItems();
        SetLearningPlanItems();
        SetActivitiesList();
        SetAllCoursesItems();
        SetUserNameText();
        SetAssignments();
        SetFacilitatorText();
        SetLocale();
        SetSelectedLocale();

        SetMyCourseItems();

        // The automatic logout timer starts only when the config value is "Yes" in any letter
        // case.
        if (_sisConfig
            .getConfigValue(@"//training_module//selfservice_automatic_logout")
            .Equals("Yes", StringComparison.InvariantCultureIgnoreCase))
        {
            _containerProvider.Resolve<IUserLogoutTimer>().StartLogoutTimer();
        }

        // Marked loaded only after every step has run, which re-enables PlayCurrentCourse.
        _didLoadView = true;
    }

    /// <summary>
    /// Builds the user's assigned plans. It fetches active courses from the service and flattens
    /// their subscriptions. Each plan then gets a name for the current locale or en-US and must
    /// match a stored plan with requirements by id and name. The result feeds the assignment tree.
    /// </summary>
    private void GetAssignedLearningPlans()
    {
        //Create the learning plan list to hold the learning plans before they get returned
        var learningPlanList = new List<LearningPlan>();

        //Get the current users active courses
        var activeCourses = GetMyActiveCourses();
        var locale = _sisConfig.getConfigValue("//startup//locale");

        //Get the current learning plan list
        LearningPlans = _containerProvider
            .Resolve<IDbLearningPlans>()
            .GetLearningPlansNotExpired();

        if (activeCourses != null)
        {
            //Loop through each subscription list
            foreach (var sub in activeCourses.SelectMany(x => x.subscription).ToList())
            {
                //If the learning plan has been added before, continue
                if (learningPlanList.Any(i => i.LearningPlanID == sub.learning_plan.id))
                {
                    continue;
                }

                //Use the translation for the current locale if it exists, otherwise the en-US one
                //If neither is found skip the learning plan
                var translation = sub.learning_plan.translated_names.Where(x => new[] { locale, "en-US" }.Contains(x.locale)).OrderBy(x => x.locale == locale ? 0 : 1)
                    .FirstOrDefault();

                if (translation == null)
                {
                    continue;
                }

                var name = translation.name ?? "Learning Plan Default";

                // Requirements are found by id and the translated name together, so a plan whose
                // translated name differs from the stored plan's Name is skipped.
                var lpRequirement = GetLearningPlanRequirements(sub.learning_plan.id, name);

                //See if there is a learning plan requirements with a lpID and Name that
                //matches the sub learning plan id and name
                if(lpRequirement == null || lpRequirement.Any() != true)
                {
                    continue;
                }

                learningPlanList.Add(new LearningPlan
                {
                    Name = name,
                    LearningPlanID = sub.learning_plan.id,
                    LearningPlanRequirements = lpRequirement,
                    EndDate = sub.due_date?.ToString(),
                });
            }
        }

        //Set the AssignedLearningPlans to the learning plan list created after all
        //subscriptions have been added with a valid learning plan name
        AssignedLearningPlans = learningPlanList.ToObservableCollection();

        //Create the assignment tree collection, assigned to the LearningPlanTreeCollection
        //for use when playing assinments
        _assignedLearningPlanTreeCollection = _containerProvider.Resolve<IMenuTreeBuilding>("TreeBuilding")
            .CreateLearningPlanTreeCollection(
                _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("MenuCourseList"),
                new ObservableCollection<LearningPlan>(learningPlanList),
                _containerProvider.Resolve<ObservableCollection<Parent>>("ParentsCollection"),
                filterByActiveAssignments: true,
                activeCourses: activeCourses);
    }

    /// <summary>
    /// Returns copies of the matched plan's requirements carrying only LearningPlanID, Name,
    /// ParentID and Priority. It returns null when no plan has both the id and the name, or when
    /// that plan has no requirement list.
    /// </summary>
    private ICollection<LearningPlanRequirements> GetLearningPlanRequirements(int lpID, string lpName)
    {
        //First get the learning plan from the list of learning plan by the lpId
        var learningPlan = LearningPlans.FirstOrDefault(x => x.LearningPlanID == lpID && x.Name == lpName);

        if (learningPlan == null)
        {
            return null;
        }

        //Get a list of all learning plan requirements
        var learningPlanRequirements = learningPlan.LearningPlanRequirements;

        if (learningPlanRequirements == null)
        {
            return null;
        }

        return learningPlanRequirements.Select(c => new LearningPlanRequirements
        {
            LearningPlanID = c.LearningPlanID,
            Name = c.Name,
            ParentID = c.ParentID,
            Priority = c.Priority
        }).ToList();
    }

    /// <summary>
    /// Asks the REST service for the kiosk user's active courses. It signs in, finds the first
    /// enrolled kiosk user by student number, takes the first returned user id and fetches that
    /// user's courses. Each failure is logged and returns the empty list, and exceptions are logged
    /// and swallowed.
    /// </summary>
    private IEnumerable<ActiveCourse> GetMyActiveCourses()
    {
        var activeCourseList = new List<ActiveCourse>();

        try
        {
            IAuthenticationToken token;
            System.Net.HttpStatusCode statusCode;
            string errorContent;
            IErrorResponse error;
            IEnumerable<User> users = null;

            var userid = _sisConfig.getConfigValue("//webservices//userid");
            var restClient = _restUser.CreateRestClient(_sisConfig.getConfigValue("//webservices//protocol"),
                	            _sisConfig.getConfigValue("//webservices//rest_url"), null);
            bool isValidLogin;
            // An existing role token is reused and no sign-in happens. Otherwise the configured
            // user id and stored password, passed through _authenticate, sign in for this call
            // only.
            if (!string.IsNullOrEmpty(_tokenManager.GetQuatetroRoleToken()))
            {
                isValidLogin = true;
                token = _tokenManager.GetQuatetroRoleAuthenticationToken();
            }
            else
            {
                isValidLogin = _restUser.Login(restClient, userid, _authenticate.DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//password")),
                    out token, out statusCode, out errorContent, out error);
            }

            // The first entry of the shared enrolled-users list is taken as the kiosk user.
            var kioskUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").FirstOrDefault();
            if ((isValidLogin == false) || (kioskUser == null))
            {
                _customLogger.Log($"{userid} could not log into manager, or player could not find the current kiosk user.", Category.Exception, Priority.Medium, GetType());

				return activeCourseList;
            }

            if (!_restUser.GetUsersByUserId(restClient, token, kioskUser.StudentNumber, out users, out statusCode, out errorContent, out error)
                              || (users.Any() == false))
            {
                _customLogger.Log("Could not get user information for the kiosk user", Category.Exception, Priority.Medium, GetType());
				return activeCourseList;
            }

            var userId = users.First().id;
            // The out argument replaces the empty list, so on failure the result is whatever the
            // call left there; GetAssignedLearningPlans tolerates null.
            if (!_restUser.GetUserActiveCourses(restClient, token, userId, out activeCourseList, out statusCode, out errorContent, out error))
            {
                _customLogger.Log($"Could not get active courses for userId {userId}", Category.Exception, Priority.Medium, GetType());
            }

            // Signs out only when this call signed in, leaving a reused role token untouched.
            if (string.IsNullOrEmpty(_tokenManager.GetQuatetroRoleToken()))
            {
                _restUser.Logout(restClient, token, out statusCode, out errorContent, out error);
            }
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }

        return activeCourseList;
    }

    /// <summary>
    /// Applies the finished course's result. It returns at once if the user was logged off
    /// automatically. It copies status to matching rows and to parents holding that course, then
    /// either starts logout or shows a passed or failed message, and finally preselects the next
    /// available row.
    /// </summary>
    public void LastCourse()
    {
        bool autoLoggedOffUser = _containerProvider.Resolve<IAppState>().AutoLoggedOffUser;

        if (autoLoggedOffUser == true)
        {
            return;
        }

        // Hidden only when the course failed and is finalized. Without retakes LaunchCourse
        // finalizes every course, so a failure hides it. With retakes CourseFinalized follows
        // passing, so a failure stays visible.
        CurrentCourse.CourseAvailableVisibility = !CurrentCourse.CoursePassed && CurrentCourse.CourseFinalized ? Visibility.Hidden : Visibility.Visible;

        // Every row with the same course code takes the status, since one course can be listed
        // under several plans.
        MyCourseItems.Where(x => x.CourseCode == CurrentCourse.CourseCode).ToList().ForEach(x =>
        {
            x.CoursePassed = CurrentCourse.CoursePassed;
            x.CourseAvailableVisibility = CurrentCourse.CourseAvailableVisibility;
            x.CourseFinalized = CurrentCourse.CourseFinalized;
            x.CourseTaken = CurrentCourse.CourseTaken;
        });

        // Parent rows whose children include the finished course take the same status, so a parent
        // reflects the last child played.
        MyCourseItems.Where(x => x is MyParentCourseItem).Select(x => x as MyParentCourseItem).Where(x => x.ChildrenCourses.Select(c => c.CourseCode).Contains(CurrentCourse.CourseCode)).ToList().ForEach(x =>
        {
            x.CoursePassed = CurrentCourse.CoursePassed;
            x.CourseAvailableVisibility = CurrentCourse.CourseAvailableVisibility;
            x.CourseFinalized = CurrentCourse.CourseFinalized;
            x.CourseTaken = CurrentCourse.CourseTaken;
        });

        // With nothing left to take, the logout timer is given the value 10 and the
        // finished-playlist dialog leads back to sign-in.
        if (NumberOfCoursesNotTaken == 0)
        {
            _containerProvider.Resolve<IUserLogoutTimer>().LastCourseTimer(10);
            ShowLogoutDialog();
        }
        else if (CurrentCourse.CoursePassed)
        {
            _eventAggregator
                .GetEvent<MessageEvent>()
                .Publish(new Message
                {
                    CreatedDateTime = DateTime.Now,
                    InformationalMessage = _sisMsg.getMessage("SuccessfullyCompletedActivity"),
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Information
                });

            if (AssignmentsSelected)
            {
                // The assignment count is recomputed as the rows not yet passed, shown in
                // parentheses, for example "(3)".
                AssignmentsCount = $"({MyCourseItems?.Select(x => x)?.Count(x => x is not null && x.CoursePassed is not true) ?? 0})";
            }
        }
        else
        {
            _eventAggregator
            .GetEvent<MessageEvent>()
            .Publish(new Message
            {
                CreatedDateTime = DateTime.Now,
                InformationalMessage = _sisMsg.getMessage("NotSuccessfullyCompletedActivity"),
                MessageBoxButton = MessageBoxButton.OK,
                MessageBoxImage = MessageBoxImage.Information
            });
        }

        // FindNextAvailableCourse returns -1 when nothing is left, in which case no row is
        // preselected.
        var nextAvailableCourseIndex = FindNextAvailableCourse();
        if (nextAvailableCourseIndex > -1)
        {
            MyCourseItems[nextAvailableCourseIndex].CourseSelected = true;
        }
    }

    /// <summary>
    /// Order of steps: stop the logout timer, navigate the shell to the sync view, restore the
    /// default startup locale and refresh the language, and rebuild the all-courses list. Then the
    /// shared enrolled lists are cleared, enrolled users are removed, and every window owned by the
    /// main window is closed.
    /// </summary>
    public void ClearAndLogout()
    {
        _containerProvider.Resolve<IUserLogoutTimer>().StopLogoutTimer();

        _containerProvider.Resolve<IRegionManager>().RequestNavigate("ShellRegion", new Uri("KioskSyncView", UriKind.Relative));

        _sisConfig.UpdateConfigValue("//startup//locale", _sisConfig.getConfigValue("//startup//gbt_default_locale"));
        _containerProvider.Resolve<IKioskViewModel>().RefreshLanguage(_sisConfig.StartupLocale);

        SetAllCoursesItems();
        _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Clear();
        _containerProvider.Resolve<ObservableCollection<IAssignmentItem>>("AssignmentsEnrolledList").Clear();
        _removeEnrolledUserCommand.Execute(_containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList"));

        foreach (var window in Application.Current.MainWindow.OwnedWindows)
        {
            (window as Window)?.Close();
        }
    }

    #region Private Methods

    /// <summary>
    /// Subscribes for the reply before publishing the yes/no question; HandleLogoutMessageReply
    /// unsubscribes itself, so each click handles exactly one reply.
    /// </summary>
    private void Logout()
    {
        try
        {
            var evtAgg = _containerProvider.Resolve<IEventAggregator>();

            evtAgg
                .GetEvent<MessageReplyEvent>()
                .Subscribe(HandleLogoutMessageReply);

            evtAgg
                .GetEvent<MessageEvent>()
                .Publish(new Message
                {
                    CreatedDateTime = DateTime.Now,
                    InformationalMessage = _sisMsg.getMessage("AreYouSureYouWantToSignOut"),
                    MessageBoxButton = MessageBoxButton.YesNo,
                    MessageBoxImage = MessageBoxImage.Question
                });
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    /// Unsubscribes on any reply, then signs out only on Yes.
    /// </summary>
    private void HandleLogoutMessageReply(IMessageReply obj)
    {
        _containerProvider
            .Resolve<IEventAggregator>()
            .GetEvent<MessageReplyEvent>()
            .Unsubscribe(HandleLogoutMessageReply);

        if (obj.MessageBoxResult == MessageBoxResult.Yes)
        {
            ClearAndLogout();
        }
    }

    /// <summary>
    /// IsLoading stops a second refresh from starting while one runs; PlayCurrentCourse also
    /// ignores clicks until it clears.
    /// </summary>
    private void CheckAssignmentsMouseUp()
    {
        if (!IsLoading)
        {
            IsLoading = true;

            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += CheckAndDownloadBGWorker_DoWork;
            bgWorker.RunWorkerCompleted += CheckAndDownloadBGWorker_RunWorkerCompleted;
            bgWorker.RunWorkerAsync();
        }
    }

    /// <summary>
    /// Runs on a BackgroundWorker thread. SetLocale and SetMyCourseItems send their collection
    /// changes through the application dispatcher.
    /// </summary>
    private void CheckAndDownloadBGWorker_DoWork(object sender, DoWorkEventArgs e)
    {
        bool isConnected = _netConnection.CheckNetConnectivity();

        // The banner stays up for the whole refresh and comes down only when the device was online
        // and every step finished; offline it stays visible.
        NoConnectionVisible = true;

        if (isConnected)
        {
            SetPlaylistItems();
            SetLearningPlanItems();
            SetAllCoursesItems();
            // The assignments are enrolled afresh, so the ones enrolled before and their time go first.
            ClearEnrolledAssignments();
            SetAssignments();
            SetUserNameText();
            SetFacilitatorText();
            SetLocale();
            SetSelectedLocale();
            SetMyCourseItems();

            NoConnectionVisible = false;
        }
    }

    /// <summary>
    /// Runs after DoWork, even when DoWork threw, so IsLoading is always cleared; the worker is
    /// disposed here.
    /// </summary>
    private void CheckAndDownloadBGWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        ((BackgroundWorker)sender).Dispose();

        IsLoading = false;
    }

    /// <summary>
    /// Starts a course. It clears earlier results and marks the course taken, not passed and
    /// unselected. Without retakes it is finalized at once. It disables the playlist panel, opens
    /// the player with the course code and listens for pass/fail results.
    /// </summary>
    private void LaunchCourse(MyCourseItem course)
    {
        if (course == null)
        {
            return;
        }

        if (MyPlaylistDockPanelIsEnabled)
            MyPlaylistDockPanelIsEnabled = false;

        course.Results.Clear();
        course.CourseTaken = true;
        course.CoursePassed = false;
        course.CourseSelected = false;
        CurrentCourse = course;
        course.CourseFinalized = !_allowRetakes;

        _containerProvider?
            .Resolve<IPlayerViewCommand>()
            .Execute(course.CourseCode);

        _eventAggregator?
            .GetEvent<PassFailEvent>()
            .Subscribe(HandleCoursePassFail);


        RaisePropertyChanged(nameof(NumberOfCoursesNotTaken));
    }

    private void PlayCurrentCourse(object parameter)
    {
        // Clicks while loading, or before LoadKioskMode has finished, are dropped.
        if (IsLoading || _didLoadView == false)
        {
            //Ignore attempts to play course until load has finished
            return;
        }

        //If its an Assignment
        if (((Button)parameter).DataContext as MyParentCourseItem is { } myParentCourseItem)
        {
            var assignmentChildSelectorView = _containerProvider.Resolve<AssignmentChildSelectorView>();
            var viewModel = assignmentChildSelectorView.DataContext as AssignmentChildSelectorViewModel;
            viewModel.LaunchPopup(myParentCourseItem);
        }
        else if (((Button)parameter).DataContext is MyCourseItem course)
        {
            LaunchCourse(course);
        }
    }

    /// <summary>
    /// Every reported result is kept; the course counts as passed only while none of them is false.
    /// Results true, false, true give a fail. With retakes, CourseFinalized follows that outcome;
    /// without, it stays true from LaunchCourse.
    /// </summary>
    public void HandleCoursePassFail(bool passed)
    {
        CurrentCourse.Results.Add(passed);
        var thisCoursePassed = !CurrentCourse.Results.Contains(false);
        CurrentCourse.CoursePassed = thisCoursePassed;

        if (_allowRetakes)
        {
            CurrentCourse.CourseFinalized = thisCoursePassed;
        }
    }

    /// <summary>
    /// The reply handler is subscribed before the message is published, and ReturnToLogin
    /// unsubscribes itself after one reply.
    /// </summary>
    private void ShowLogoutDialog()
    {
        _eventAggregator
            .GetEvent<MessageReplyEvent>()
            .Subscribe(ReturnToLogin);

        _eventAggregator
            .GetEvent<MessageEvent>()
            .Publish(new Message
            {
                CreatedDateTime = DateTime.Now,
                InformationalMessage = _sisMsg.getMessage("PlaylistFinished"),
                MessageBoxButton = MessageBoxButton.OK,
                MessageBoxImage = MessageBoxImage.Warning
            });
    }

    private void ReturnToLogin(IMessageReply obj)
    {
        _eventAggregator
            .GetEvent<MessageReplyEvent>()
            .Unsubscribe(ReturnToLogin);

        // Only an OK reply signs out; the handler is already removed either way.
        if (obj.MessageBoxResult == MessageBoxResult.OK)
        {
            ClearAndLogout();
        }
    }

    /// <summary>
    /// Returns the index of the first row that is untaken, or taken but failed when retakes are on.
    /// Returns -1 when there is none, including when MyCourseItems is empty.
    /// </summary>
    public int FindNextAvailableCourse()
    {
        foreach (var course in MyCourseItems)
        {
            if (!course.CourseTaken)
            {
                return MyCourseItems.IndexOf(course);
            }

            if (_allowRetakes && !course.CoursePassed)
            {
                return MyCourseItems.IndexOf(course);
            }
        }

        return -1;
    }

    private void SetUserNameText()
    {
        // Only the first enrolled user is greeted; with none, the previous text is kept.
        var currentUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").FirstOrDefault();

        if (currentUser != null)
        {
            UserNameTextBlockText = $@"{_sisMsg.getMessage("Welcome")}, {currentUser.FirstName} {currentUser.LastName}";
        }
    }

    private void SetFacilitatorText()
    {
        // The first user flagged as facilitator in the shared user list is shown; with none, the
        // getter's fallback message stays.
        var facilitator = _containerProvider
            .Resolve<ObservableCollection<IDbUser>>("UserList")
            .FirstOrDefault(p => p.IsFacilitator);

        if (facilitator != null)
        {
            FacilitatorNameTextBlockText = facilitator.FirstName + " " + facilitator.LastName;
        }
    }

    private void SetPlaylistItems()
    {
        PlaylistItems = new ObservableCollection<PlaylistItem>();

        // Reads through the collection's default view, so the view's current filter and sort
        // apply. Only playlists marked for self service become buttons, all starting unselected.
        foreach (ITreeItem eiPlaylist in CollectionViewSource.GetDefaultView(_containerProvider.Resolve<ObservableCollection<object>>("PlaylistGroup")))
        {
            if (eiPlaylist.IsInSelfService)
                PlaylistItems.Add(new PlaylistItem { PlaylistNameFull = eiPlaylist.ItemName, PlaylistSelected = false });
        }
    }

    private void SetLearningPlanItems()
    {
        // Uses the injected repository; the tree is built without the assignment filter, so it
        // holds every non-expired plan.
        LearningPlans = _dbLearningPlans.GetLearningPlansNotExpired();

        _learningPlanTreeCollection = _containerProvider.Resolve<IMenuTreeBuilding>("TreeBuilding")
            .CreateLearningPlanTreeCollection(
                _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("MenuCourseList"),
                LearningPlans,
                _containerProvider.Resolve<ObservableCollection<Parent>>("ParentsCollection"),
                filterByActiveAssignments: false,
                activeCourses: null);

        LearningPlanItems = new ObservableCollection<PlaylistItem>();

        foreach (ITreeItem eiPlan in _learningPlanTreeCollection)
        {
            if (eiPlan.IsInSelfService)
                LearningPlanItems.Add(new PlaylistItem { PlaylistNameFull = eiPlan.ItemName, PlaylistSelected = false });
        }
    }

    /// <summary>
    /// Refreshes both course registrars with the same stored course ids, reloads the library menu
    /// into a new list and rebuilds the menu trees from it.
    /// </summary>
    public void SetActivitiesList()
    {
        var courseIds = _containerProvider
            .Resolve<ICourseRepository>()
            .GetAllCourseIds();

        var creatorMenuRegistrar = _containerProvider
            .Resolve<ICreatorCourseRegistrar>();

        var alchemyRegistrar = _containerProvider
            .Resolve<IAlchemyCourseRegistrar>();

        creatorMenuRegistrar.UpdateCourseRegistrations(courseIds);
        alchemyRegistrar.UpdateCourseRegistrations(courseIds);

        var courseMenuTree = new List<IMenuCourseItem>();
        _containerProvider.Resolve<ILibraryMenu>().LoadCourses(courseMenuTree);

        _containerProvider.Resolve<IMenuTreeBuilding>("TreeBuilding")
            .ReloadCourseMenuTrees(courseMenuTree);
    }

    /// <summary>
    /// A new list is built on every call. With the select-all setting off it stays empty and the
    /// expander is hidden; otherwise only enabled courses from the "AllTree" view are listed.
    /// </summary>
    public void SetAllCoursesItems()
    {
        CourseExpanderItems = new ObservableCollection<CourseItem>();
        var allCourseTree = CollectionViewSource.GetDefaultView(_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree"));

        if (_sisConfig.getConfigValue(@"//training_module//selfservice_select_all_courses").Equals("Yes", StringComparison.InvariantCultureIgnoreCase))
        {
            foreach (IMenuCourseItem eiCourse in allCourseTree)
            {
                if (eiCourse.CourseEnabled)
                {
                    CourseExpanderItems.Add(new CourseItem { CourseNameFull = eiCourse.CourseName, CourseSelected = false, CourseIcon = SetCourseIcon(eiCourse.CourseType), CourseCode = eiCourse.CourseId, Type = eiCourse.CourseType });
                }
            }

            AllCoursesExpanderVisibility = Visibility.Visible;
        }
        else
        {
            AllCoursesExpanderVisibility = Visibility.Hidden;
        }
    }

    /// <summary>Empties the enrolled assignments, their courses and locales, and the estimated time.</summary>
    private void ClearEnrolledAssignments()
    {
        _containerProvider.Resolve<ObservableCollection<IAssignmentItem>>("AssignmentsEnrolledList").Clear();
        _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Clear();
        _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseLocales").Clear();
        _timeFormatHelper.ResetEstimatedTime();
    }

    /// <summary>
    /// The toggle's ToolTip text serves as the item name. Enrollment and time are cleared, every
    /// single-course toggle is unselected, and other playlist and plan toggles are turned off. Only
    /// when the toggle ends checked are the assigned single-child parents enrolled and the caption
    /// set.
    /// </summary>
    private void SetMyAssignments(object parameter)
    {
        if (parameter is ToggleButton toggleButton)
        {
            _assignmentsSelected = true;

            ClearEnrolledAssignments();

            MyPlaylistNameTextBlockText = null;


            foreach (CourseItem courseItem in CourseExpanderItems)
            {
                courseItem.CourseSelected = false;
            }

            foreach (PlaylistItem plItem in PlaylistItems)
            {
                // The comparison is case-sensitive and keeps the clicked toggle's own item
                // selected.
                if (!plItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) plItem.PlaylistSelected = false;
            }

            foreach (PlaylistItem lpItem in LearningPlanItems)
            {
                if (!lpItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) lpItem.PlaylistSelected = false;
            }

            ResetEnrolledParents();

            if (toggleButton.IsChecked.GetValueOrDefault())
            {
                SetEnrolledAssignmentParents();
                MyPlaylistNameTextBlockText = toggleButton.ToolTip.ToString();
            }

            SetAfterEnrollingCourses(true);

            // Unlike the playlist handlers, which always hide the banner, this shows it according
            // to the connectivity stored on the config object.
            NoConnectionVisible = !_sisConfig.IsConnectedToInternet;
        }
    }

    /// <summary>
    /// Switches to a playlist. The enrolled courses, locale list and time are cleared and
    /// assignments are switched off. When the toggle ends checked, the playlist's courses are
    /// enrolled; an unchecked toggle leaves nothing enrolled and the caption falls back.
    /// </summary>
    private void SetMyPlaylist(object parameter)
    {
        if (parameter is ToggleButton toggleButton)
        {
            _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Clear();
            _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseLocales").Clear();
            _timeFormatHelper.ResetEstimatedTime();

            MyPlaylistNameTextBlockText = null;

            AssignmentsSelected = false;

            // Single-course toggles are deselected only when switching from single-course mode;
            // later playlist clicks skip this.
            if (!_playlistSelected)
            {
                foreach (CourseItem courseItem in CourseExpanderItems)
                {
                    courseItem.CourseSelected = false;
                }

                _playlistSelected = true;
            }

            foreach (PlaylistItem plItem in PlaylistItems)
            {
                if (!plItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) plItem.PlaylistSelected = false;
            }

            foreach (PlaylistItem lpItem in LearningPlanItems)
            {
                if (!lpItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) lpItem.PlaylistSelected = false;
            }

            if (toggleButton.IsChecked.GetValueOrDefault())
            {
                SetEnrolledCourses(toggleButton.ToolTip.ToString());
                MyPlaylistNameTextBlockText = toggleButton.ToolTip.ToString();
            }

            SetAfterEnrollingCourses(true);

            NoConnectionVisible = false;
        }
    }

    /// <summary>
    /// Same flow as SetMyPlaylist for a learning plan. Before the chosen plan's single-child
    /// parents are enrolled, the ParentEnrolled flags of every plan are cleared.
    /// </summary>
    private void SetMyLearningPlan(object parameter)
    {
        if (parameter is ToggleButton toggleButton)
        {
            _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Clear();
            _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseLocales").Clear();
            _timeFormatHelper.ResetEstimatedTime();

            MyPlaylistNameTextBlockText = null;

            AssignmentsSelected = false;

            if (!_playlistSelected)
            {
                foreach (CourseItem courseItem in CourseExpanderItems)
                {
                    courseItem.CourseSelected = false;
                }

                _playlistSelected = true;
            }

            foreach (PlaylistItem plItem in PlaylistItems)
            {
                if (!plItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) plItem.PlaylistSelected = false;
            }

            foreach (PlaylistItem lpItem in LearningPlanItems)
            {
                if (!lpItem.PlaylistNameFull.Equals(toggleButton.ToolTip.ToString())) lpItem.PlaylistSelected = false;
            }

            ResetEnrolledParents();

            if (toggleButton.IsChecked.GetValueOrDefault())
            {
                SetEnrolledParents(toggleButton.ToolTip.ToString());
                MyPlaylistNameTextBlockText = toggleButton.ToolTip.ToString();
            }

            SetAfterEnrollingCourses(true);

            NoConnectionVisible = false;
        }
    }

    /// <summary>
    /// The bool is the event payload and is not used. The locale list must be built before the
    /// selection that reads it, and both before the rows.
    /// </summary>
    private void SetAfterEnrollingCourses(bool neededForEvent)
    {
        SetLocale();
        SetSelectedLocale();
        SetMyCourseItems();
        SetEstimatedTime();
    }

    private void AddEstimatedTime(IDictionary<string, string> courseDurations)
    {
        _timeFormatHelper.AddEstimatedTime(courseDurations);
    }

    /// <summary>
    /// The clicked toggle's CourseItem already holds its new state: selected means enroll,
    /// unselected means remove. Leaving playlist mode first clears the enrolled courses, locales,
    /// playlist toggles and time.
    /// </summary>
    private void SetMyCourses(object parameter)
    {
        if (((ToggleButton)parameter).DataContext is CourseItem courseItem)
        {
            var courseList = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
            AssignmentsSelected = false;

            if (_playlistSelected)
            {
                courseList.Clear();
                _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseLocales").Clear();

                foreach (PlaylistItem plItem in PlaylistItems)
                {
                    plItem.PlaylistSelected = false;
                }

                foreach (PlaylistItem lpItem in LearningPlanItems)
                {
                    lpItem.PlaylistSelected = false;
                }

                _timeFormatHelper.ResetEstimatedTime();
                _playlistSelected = false;
            }

            if (courseItem.CourseSelected)
            {
                // The course is looked up in "AllTree" by id; the first match is enrolled and its
                // duration added.
                foreach (IMenuCourseItem cItem in _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("AllTree"))
                {
                    if (cItem.CourseId.Equals(courseItem.CourseCode))
                    {
                        _enrollCourseCommand.Execute(cItem);
                        _timeFormatHelper.AddEstimatedTime(cItem.CourseDuration);
                        break;
                    }
                }
            }
            else
            {
                // Only courses currently enrolled can be removed, and the first one with the id
                // loses its duration from the estimate.
                foreach (IMenuCourseItem cItem in courseList)
                {
                    if (cItem.CourseId.Equals(courseItem.CourseCode))
                    {
                        _removeEnrolledCourseCommand.Execute(cItem);
                        _timeFormatHelper.SubstractEstimatedTime(cItem.CourseDuration);
                        break;
                    }
                }
            }

            SetLocale();
            SetSelectedLocale();

            // The caption names the user's own playlist while at least one course is enrolled;
            // otherwise it falls back to the "NoPlaylist" message.
            MyPlaylistNameTextBlockText = courseList.Count > 0 ? _sisMsg.getMessage("MyPlaylist") : null;

            SetMyCourseItems();
            SetEstimatedTime();

            NoConnectionVisible = false;
        }
    }

    /// <summary>
    /// Collects every enrolled course's locales, normalized and deduplicated ignoring case, then
    /// sorts them. "en_us" and "en-US" both become one "en-US" entry.
    /// </summary>
    private void SetLocale()
    {
        var allCourses = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
        var courseLocales = new List<string>();

        foreach (var course in allCourses)
        {
            foreach (var language in course.LanguagesList ?? Enumerable.Empty<ICourseLocale>())
            {
                var locale = NormalizeLocale(language.Locale) ?? language.Locale;
                if (!courseLocales.Any(existingLocale => LocaleMatches(existingLocale, locale)))
                {
                    courseLocales.Add(locale);
                }
            }
        }

        courseLocales.Sort();

        // The combo items are replaced on the UI thread, so callers on a worker thread can use
        // this.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            LocaleComboBoxItems.Clear();
            foreach (var l in courseLocales)
            {
                try
                {
                    // Each entry shows the culture's native name in title case, for example
                    // "fr-FR" as "Français (France)". A name the culture constructor rejects is
                    // shown as it is.
                    var cultureInfo = new System.Globalization.CultureInfo(l);
                    LocaleComboBoxItems.Add(new KeyValuePair<string, string>(l, cultureInfo.TextInfo.ToTitleCase(cultureInfo.NativeName)));
                }
                catch (Exception)
                {
                    LocaleComboBoxItems.Add(new KeyValuePair<string, string>(l, l));
                }
            }
        }));
    }

    /// <summary>
    /// Finds the first plan with the exact name. It enrolls the only child of each enabled
    /// single-child parent, with that parent's priority, and marks the children of other parents
    /// unenrolled. If an enabled, unenrolled parent has several children, the child selector
    /// command gets the plan.
    /// </summary>
    private void SetEnrolledParents(string learningPlanName)
    {
        foreach (var learningPlan in _learningPlanTreeCollection)
        {
            if (((ITreeItem)learningPlan).ItemName.Equals(learningPlanName))
            {
                foreach (var parent in ((ITreeItem)learningPlan).MenuParentItems)
                {
                    if (parent.ParentEnabled && parent.ChildrenCount == 1)
                    {
                        var child = parent.ChildrenCourses[0];

                        child.Priority = parent.Priority;
                        _enrollCourseCommand.Execute(child);

                        _timeFormatHelper.AddEstimatedTime(child.CourseDuration);

                        continue;
                    }
                    else
                    {
                        foreach (var child in parent.ChildrenCourses)
                        {
                            child.CourseEnrolled = false;
                        }
                    }
                }

                if (((ITreeItem)learningPlan).MenuParentItems.Where(mpi => mpi.ParentEnabled && !mpi.ParentEnrolled).Any(mpi => mpi.ChildrenCourses.Count > 1))
                {
                    _containerProvider.Resolve<ILpChildSelectorCommand>()
                        .Execute(learningPlan);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Walks every assigned plan. Each enabled single-child parent's course is wrapped in a new
    /// assignment item that carries the shortened plan name, due date and parent priority. It is
    /// then enrolled and its duration added. Children of other parents are marked unenrolled, and
    /// SetMyCourseItems lists multi-child parents itself.
    /// </summary>
    private void SetEnrolledAssignmentParents()
    {
        foreach (var learningPlan in _assignedLearningPlanTreeCollection)
        {
            foreach (var parent in ((ITreeItem)learningPlan).MenuParentItems)
            {
                if (parent.ParentEnabled && parent.ChildrenCount == 1)
                {
                    var child = parent.ChildrenCourses[0];

                    var newAssignment = _containerProvider.Resolve<IAssignmentItem>().Create();
                    newAssignment.MenuCourseItem = child;
                    newAssignment.LearningPlanName = ((ITreeItem)learningPlan).ItemName.Length > MaxLength ? ((ITreeItem)learningPlan).ItemName.Substring(0, MaxLength) + "..." : ((ITreeItem)learningPlan).ItemName;
                    newAssignment.LearningPlanDueDate = ((ITreeItem)learningPlan).LearningPlanEndDate;
                    newAssignment.Priority = parent.Priority;
                    _enrollCourseCommand.Execute(newAssignment);

                    _timeFormatHelper.AddEstimatedTime(child.CourseDuration);

                    continue;
                }
                else
                {
                    foreach (var child in parent.ChildrenCourses)
                    {
                        child.CourseEnrolled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears only the general learning plan tree; the assigned tree keeps its flags.
    /// </summary>
    private void ResetEnrolledParents()
    {
        foreach (object learningPlanRecord in _learningPlanTreeCollection)
        {
            foreach (var parent in ((ITreeItem)learningPlanRecord).MenuParentItems)
            {
                parent.ParentEnrolled = false;
            }
        }
    }

    /// <summary>
    /// Enrolls every course of the first playlist in "PlaylistTree" whose name matches exactly,
    /// adding each duration; no match enrolls nothing.
    /// </summary>
    private void SetEnrolledCourses(string playlistName)
    {
        foreach (var playlist in _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree"))
        {
            if (((ITreeItem)playlist).ItemName.Equals(playlistName))
            {
                foreach (var course in ((ITreeItem)playlist).MenuCourseItems)
                {
                    _enrollCourseCommand.Execute(course);

                    _timeFormatHelper.AddEstimatedTime(course.CourseDuration);
                }

                break;
            }
        }
    }

    /// <summary>
    /// Returns null for blank input. Otherwise it trims, turns underscores into hyphens and returns
    /// the culture's canonical name, so " en_us " gives "en-US". When the lookup throws, the
    /// trimmed, hyphenated text is returned unchanged.
    /// </summary>
    private static string NormalizeLocale(string locale)
    {
        if (string.IsNullOrWhiteSpace(locale))
        {
            return null;
        }

        var trimmedLocale = locale.Trim().Replace('_', '-');
        try
        {
            return CultureInfo.GetCultureInfo(trimmedLocale).Name;
        }
        catch
        {
            return trimmedLocale;
        }
    }

    /// <summary>
    /// Both sides are normalized first; a blank side never matches, and the rest compare ignoring
    /// case, so "en_US" matches "en-us".
    /// </summary>
    private static bool LocaleMatches(string firstLocale, string secondLocale)
    {
        var normalizedFirstLocale = NormalizeLocale(firstLocale);
        var normalizedSecondLocale = NormalizeLocale(secondLocale);

        if (string.IsNullOrWhiteSpace(normalizedFirstLocale) || string.IsNullOrWhiteSpace(normalizedSecondLocale))
        {
            return false;
        }

        return string.Equals(normalizedFirstLocale, normalizedSecondLocale, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Exact matches count. Otherwise at least one side must be a bare language without a hyphen,
    /// and then only the language parts are compared. "fr" matches "fr-CA", while "fr-FR" and
    /// "fr-CA" do not match.
    /// </summary>
    private static bool LocaleLanguageMatches(string firstLocale, string secondLocale)
    {
        var normalizedFirstLocale = NormalizeLocale(firstLocale);
        var normalizedSecondLocale = NormalizeLocale(secondLocale);

        if (string.IsNullOrWhiteSpace(normalizedFirstLocale) || string.IsNullOrWhiteSpace(normalizedSecondLocale))
        {
            return false;
        }

        if (string.Equals(normalizedFirstLocale, normalizedSecondLocale, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var firstIsNeutralLanguage = !normalizedFirstLocale.Contains("-");
        var secondIsNeutralLanguage = !normalizedSecondLocale.Contains("-");

        if (!firstIsNeutralLanguage && !secondIsNeutralLanguage)
        {
            return false;
        }

        var firstLanguage = GetLanguageName(normalizedFirstLocale);
        var secondLanguage = GetLanguageName(normalizedSecondLocale);

        return string.Equals(firstLanguage, secondLanguage, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The part before the first hyphen, so "pt-BR" gives "pt" and "pt" stays "pt".
    /// </summary>
    private static string GetLanguageName(string locale)
    {
        return locale?.Split('-').FirstOrDefault();
    }

    /// <summary>
    /// Returns the matching entry as it appears in the list, not its normalized form; null when the
    /// list is null or the preferred locale is blank.
    /// </summary>
    private static string FindMatchingLocale(IEnumerable<string> locales, string preferredLocale)
    {
        if (locales == null || string.IsNullOrWhiteSpace(preferredLocale))
        {
            return null;
        }

        return locales.FirstOrDefault(locale => LocaleMatches(locale, preferredLocale));
    }

    /// <summary>
    /// An exact match is preferred; only when none exists is a same-language match accepted, under
    /// LocaleLanguageMatches rules.
    /// </summary>
    private static string FindLanguageCompatibleLocale(IEnumerable<string> locales, string preferredLocale)
    {
        if (locales == null || string.IsNullOrWhiteSpace(preferredLocale))
        {
            return null;
        }

        return FindMatchingLocale(locales, preferredLocale) ??
               locales.FirstOrDefault(locale => LocaleLanguageMatches(locale, preferredLocale));
    }

    /// <summary>
    /// Drops blanks, normalizes each locale and keeps the first of each equivalent group, so the
    /// input order is preserved.
    /// </summary>
    private static List<string> GetDistinctLocales(IEnumerable<string> locales)
    {
        var distinctLocales = new List<string>();
        if (locales == null)
        {
            return distinctLocales;
        }

        foreach (var locale in locales.Where(locale => !string.IsNullOrWhiteSpace(locale)))
        {
            var normalizedLocale = NormalizeLocale(locale) ?? locale;
            if (!distinctLocales.Any(existingLocale => LocaleMatches(existingLocale, normalizedLocale)))
            {
                distinctLocales.Add(normalizedLocale);
            }
        }

        return distinctLocales;
    }

    /// <summary>
    /// Priority order: the current selection, then the startup locale, then the first course
    /// default locale found among the available ones, and finally the first available locale. With
    /// available de-DE and en-US, no selection and startup "en_US", the result is "en-US". It
    /// returns null when nothing is available.
    /// </summary>
    private static string ResolveSelectedLocale(IEnumerable<string> availableLocales, IEnumerable<string> courseDefaultLocales, string currentLocale, string startupLocale)
    {
        var locales = GetDistinctLocales(availableLocales);
        if (locales.Count == 0)
        {
            return null;
        }

        return FindMatchingLocale(locales, currentLocale) ??
               FindMatchingLocale(locales, startupLocale) ??
               courseDefaultLocales?.Select(defaultLocale => FindMatchingLocale(locales, defaultLocale))
                                   .FirstOrDefault(defaultLocale => !string.IsNullOrWhiteSpace(defaultLocale)) ??
               locales.FirstOrDefault();
    }

    /// <summary>
    /// Returns the course's own locale text that matches the preference. Failing that, it returns
    /// the course default if the course supports it, then the first non-blank locale. Without a
    /// language list the result is null and callers keep the existing SelectedLocale.
    /// </summary>
    private static string ResolveCourseLocale(IMenuCourseItem course, string preferredLocale)
    {
        IEnumerable<string> supportedLocales = course?.LanguagesList?.Select(language => language.Locale) ?? Enumerable.Empty<string>();

        return FindMatchingLocale(supportedLocales, preferredLocale) ??
               FindMatchingLocale(supportedLocales, course?.CourseDefaultLocale) ??
               supportedLocales.FirstOrDefault(locale => !string.IsNullOrWhiteSpace(locale));
    }

    private static bool CourseHasLocale(IMenuCourseItem course, string locale)
    {
        // False for a null course or a null language list.
        return course?.LanguagesList?.Any(language => LocaleMatches(language.Locale, locale)) == true;
    }

    /// <summary>
    /// Durations are keyed by locale. The lookup tries the preferred, selected and default locales
    /// in turn, each exactly first and then by language, and lastly takes the first key. With keys
    /// "en" and "fr", no preferred locale and selected "fr-CA", the "fr" value is used. A missing
    /// dictionary or null value gives an empty string.
    /// </summary>
    private static string GetCourseDuration(IDictionary<string, string> courseDuration, string preferredLocale, string selectedLocale, string defaultLocale)
    {
        if (courseDuration == null || courseDuration.Count == 0)
        {
            return string.Empty;
        }

        var localeKey = FindLanguageCompatibleLocale(courseDuration.Keys, preferredLocale) ??
                        FindLanguageCompatibleLocale(courseDuration.Keys, selectedLocale) ??
                        FindLanguageCompatibleLocale(courseDuration.Keys, defaultLocale) ??
                        courseDuration.Keys.FirstOrDefault();

        return localeKey != null && courseDuration.TryGetValue(localeKey, out var localizedDuration) ? localizedDuration ?? string.Empty : string.Empty;
    }

    /// <summary>
    /// Builds a new row list from the current mode and swaps it in on the UI thread. Assignment
    /// mode lists multi-child parents, then single-child assignments, and sets AssignmentsCount.
    /// Other modes list the enrolled courses. Each row resolves its course's locale and a duration
    /// text first.
    /// </summary>
    private void SetMyCourseItems()
    {
        var courseCollection = new ObservableCollection<MyCourseItem>();

        if (_assignmentsSelected)
        {
            var assignedPlans = _assignedLearningPlanTreeCollection ?? new ObservableCollection<object>();
            foreach (var learningPlan in assignedPlans.Cast<ITreeItem>())
            {
                // Only enabled parents with more than one child that are not yet enrolled become
                // parent rows. A parent with the same name and plan name is added once.
                learningPlan.MenuParentItems.Where(mpi => mpi.ParentEnabled && !mpi.ParentEnrolled && mpi.ChildrenCourses.Count > 1)
                        .Where(x => !courseCollection.Any(p => p is MyParentCourseItem && p.CourseNameFull == x.ParentName && p.LearningPlanName == x.TreeItem.ItemName))
                        .ToList()
                        .ForEach(x =>
                        {
                            // Every child of such a parent is enrolled so that it counts among the
                            // enrolled courses.
                            x.ChildrenCourses.ToList().ForEach(_enrollCourseCommand.Execute);

                            var parent = new MyParentCourseItem
                            {
                                LearningPlanName = x.TreeItem.ItemName,
                                CourseNameFull = x.ParentName,
                                ChildrenCourses = x.ChildrenCourses.Select(c =>
                                {
                                    var resolvedCourseLocale = ResolveCourseLocale(c, LocaleComboBoxSelectedValue);

                                    if (!string.IsNullOrWhiteSpace(resolvedCourseLocale))
                                    {
                                        c.SelectedLocale = resolvedCourseLocale;
                                    }

                                    var childCourseHasPreferredLocale = CourseHasLocale(c, LocaleComboBoxSelectedValue);

                                    return new MyCourseItem
                                    {
                                        CourseNameFull = c.CourseName,
                                        CourseSelected = false,
                                        CourseCode = c.CourseId,
                                        CourseIcon = SetCourseIcon(c.CourseType),
                                        CourseLocaleVisibility = childCourseHasPreferredLocale ? Visibility.Visible : Visibility.Hidden,
                                        CourseTime = GetCourseDuration(c.CourseDuration,
                                                                      childCourseHasPreferredLocale ? LocaleComboBoxSelectedValue : null,
                                                                      c.SelectedLocale,
                                                                      c.CourseDefaultLocale),
                                        LearningPlanName = x.TreeItem.ItemName,
                                        LearningPlanDueDate = x.TreeItem.LearningPlanEndDate,
                                        CourseType = c.CourseType
                                    };
                                }).ToList()
                            };
                            // The parent shows the longest child CourseTime, compared as times.
                            parent.CourseTime = parent.ChildrenCourses.MaxBy(c => TimeFormatHelper.TryParseDuration(c.CourseTime, out var time) ? time : TimeSpan.Zero)?.CourseTime;
                            // This repeats the due date from the plan so parent rows sort with
                            // their plan.
                            parent.LearningPlanDueDate = x.TreeItem.LearningPlanEndDate;
                            // SingleOrDefault expects at most one parent of this name in the plan;
                            // when none matches, the priority keeps its default value.
                            parent.Priority = learningPlan.MenuParentItems.Where(s => s.ParentName == parent.CourseNameFull)
                                                               .Select(s => s.Priority).SingleOrDefault();

                            courseCollection.Add(parent);
                        });
            }

            foreach (var assignment in _containerProvider.Resolve<ObservableCollection<IAssignmentItem>>("AssignmentsEnrolledList"))
            {
                var resolvedCourseLocale = ResolveCourseLocale(assignment.MenuCourseItem, LocaleComboBoxSelectedValue);

                if (!string.IsNullOrWhiteSpace(resolvedCourseLocale))
                {
                    assignment.MenuCourseItem.SelectedLocale = resolvedCourseLocale;
                }

                var assignmentCourseHasPreferredLocale = CourseHasLocale(assignment.MenuCourseItem, LocaleComboBoxSelectedValue);

                courseCollection.Add(new MyCourseItem
                {
                    CourseNameFull = assignment.MenuCourseItem.CourseName,
                    CourseSelected = false,
                    CourseCode = assignment.MenuCourseItem.CourseId,
                    CourseIcon = SetCourseIcon(assignment.MenuCourseItem.CourseType),
                    CourseLocaleVisibility = assignmentCourseHasPreferredLocale ? Visibility.Visible : Visibility.Hidden,
                    CourseTime = GetCourseDuration(assignment.MenuCourseItem.CourseDuration,
                                                   assignmentCourseHasPreferredLocale ? LocaleComboBoxSelectedValue : null,
                                                   assignment.MenuCourseItem.SelectedLocale,
                                                   assignment.MenuCourseItem.CourseDefaultLocale),
                    LearningPlanName = assignment.LearningPlanName,
                    LearningPlanDueDate = assignment.LearningPlanDueDate,
                    Priority = assignment.Priority,
                    CourseType = assignment.MenuCourseItem.CourseType
                });
            }

            // Counts parent and single rows whose CoursePassed is not true, in parentheses, for
            // example "(5)".
            AssignmentsCount = $"({courseCollection?.Count(x => x is not null && x.CoursePassed is not true)})";
        }
        else
        {
            foreach (var course in _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList"))
            {
                var resolvedCourseLocale = ResolveCourseLocale(course, LocaleComboBoxSelectedValue);

                if (!string.IsNullOrWhiteSpace(resolvedCourseLocale))
                {
                    course.SelectedLocale = resolvedCourseLocale;
                }

                var courseHasPreferredLocale = CourseHasLocale(course, LocaleComboBoxSelectedValue);

                courseCollection.Add(new MyCourseItem
                {
                    CourseNameFull = course.CourseName,
                    CourseSelected = false,
                    CourseCode = course.CourseId,
                    CourseIcon = SetCourseIcon(course.CourseType),
                    CourseLocaleVisibility = courseHasPreferredLocale ? Visibility.Visible : Visibility.Hidden,
                    CourseTime = GetCourseDuration(course.CourseDuration,
                                                  courseHasPreferredLocale ? LocaleComboBoxSelectedValue : null,
                                                  course.SelectedLocale,
                                                  course.CourseDefaultLocale),
                    Priority = course.Priority,
                    CourseType = course.CourseType
                });
            }
        }

        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            // Rows are sorted by parsed due date, earliest first, with missing or unparseable
            // dates after all dated rows, then by Priority. Non-assignment rows have no due date,
            // so they sort by Priority alone.
            MyCourseItems = courseCollection.OrderBy(x => DateTime.TryParse(x.LearningPlanDueDate, out var dt) ? dt : DateTime.MaxValue)
                                            .ThenBy(x => x.Priority)
                                            .ToObservableCollection();

            if (MyCourseItems.Count > 0)
            {
                // The first row is preselected so a row is always highlighted when any exist.
                MyCourseItems[0].CourseSelected = true;

                // MyCourseItems is a new collection each time, so its default view starts without
                // groups. Assignment mode groups it once by plan name, and other modes clear the
                // groups.
                var collection = (CollectionView)CollectionViewSource.GetDefaultView(MyCourseItems);
                if (_assignmentsSelected)
                {
                    if (collection.CanGroup)
                    {
                        var propertyGroupDescription = new PropertyGroupDescription("LearningPlanName");
                        collection.GroupDescriptions.Add(propertyGroupDescription);
                    }
                }
                else
                {
                    collection.GroupDescriptions.Clear();
                }
            }
        }));

        // Raised after the dispatcher call returns, so bindings see the new collection and the new
        // not-taken count.
        RaisePropertyChanged(nameof(MyCourseItems));
        RaisePropertyChanged(nameof(NumberOfCoursesNotTaken));
    }

    /// <summary>
    /// The two standalone test and evaluation types keep their own name as the icon key; every
    /// other type, null included, gets "BOOK".
    /// </summary>
    private string SetCourseIcon(string courseType)
    {
        var courseIcon = courseType switch
        {
            "STANDALONE-TEST" => courseType,
            "STANDALONE-EVAL" => courseType,
            _ => "BOOK",
        };

        return courseIcon;
    }

    private void SetEstimatedTime()
    {
        EstimatedDurationTextBlockText = _timeFormatHelper.GetEstimatedTime();
    }

    /// <summary>
    /// The keys from SetLocale are preferred, with the courses' raw locales used only when the
    /// combo is empty. The result goes through the property setter, which also updates course
    /// locales and rows. With nothing enrolled the selection becomes null.
    /// </summary>
    private void SetSelectedLocale()
    {
        var allCourses = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");

        if (allCourses.Count > 0)
        {
            var availableLocales = LocaleComboBoxItems.Select(locale => locale.Key);
            if (!availableLocales.Any())
            {
                availableLocales = allCourses.SelectMany(course => course.LanguagesList ?? Enumerable.Empty<ICourseLocale>())
                                             .Select(language => language.Locale);
            }

            LocaleComboBoxSelectedValue = ResolveSelectedLocale(availableLocales,
                                                               allCourses.Select(course => course.CourseDefaultLocale),
                                                               LocaleComboBoxSelectedValue,
                                                               _sisConfig.getConfigValue(@"//startup//locale"));
        }
        else
        {
            LocaleComboBoxSelectedValue = null;
        }
    }

    /// <summary>
    /// Courses whose locale cannot be resolved keep their previous SelectedLocale.
    /// </summary>
    private void SetEnrolledCourseLocale()
    {
        var allCourses = _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
        foreach (var course in allCourses)
        {
            var resolvedCourseLocale = ResolveCourseLocale(course, LocaleComboBoxSelectedValue);
            if (!string.IsNullOrWhiteSpace(resolvedCourseLocale))
            {
                course.SelectedLocale = resolvedCourseLocale;
            }
        }
    }

    #endregion

    #region Language

    /// <summary>
    /// Each read looks up the text in the message source, so these labels follow whatever language
    /// the source currently holds.
    /// </summary>
    public string FacilitatorLabelText => _sisMsg.getMessage("FacilitatorColon");
    public string EstimatedDurationColonText => _sisMsg.getMessage("EstimatedDurationColon");
    public string ActivityText => _sisMsg.getMessage("Activity");
    public string DurationText => _sisMsg.getMessage("Duration");
    public string StatusText => _sisMsg.getMessage("Status");
    public string AssignmentsText => _sisMsg.getMessage("Assignments");
    public string PlaylistsText => _sisMsg.getMessage("Playlists");
    public string LearningPlansText => _sisMsg.getMessage("LearningPlans");
    public string AllActivitiesText => _sisMsg.getMessage("AllActivities");
    public string SignOutText => _sisMsg.getMessage("SignOut");

    #endregion
}
