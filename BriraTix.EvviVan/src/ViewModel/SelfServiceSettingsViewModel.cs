/*
 * Backs the self-service settings dialog. Each setting is read lazily from path-style
 * configuration keys on first access and edited through bindings; labels and tooltips come from
 * the message file and are cached after the first lookup. SaveData refuses to save while automatic
 * logout is on and the timeout or warning fails AutomaticTimeOutValid. Otherwise it stores the
 * playlist choices, the learning plan choices and the config values. A changed mode is written at
 * once and a message box asks whether to restart; HandleSelfServiceModeChangesMessageReply writes
 * the old mode back on any reply except Restart. Close removes the view, clears the cached setting
 * fields so the next opening reloads from configuration, and reloads the learning plans.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Alchemy.Player.Domain;
using BriraTix.EvviVan.Model;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.EvviVan.ViewModel;

/// <summary>
/// Raises change notifications through ObservableObject; most getters cache their first lookup in
/// the fields below.
/// </summary>
public class SelfServiceSettingsViewModel : ObservableObject, ISelfServiceSettingsViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly ICustomLogger _customLogger;
    private readonly IDbLearningPlans _dbLearningPlans;
    private readonly IMessages _msgFile;
    private readonly IRegionManager _regionManager;
    private readonly IQuatetroConfig _sisConfig;
    private IClosePopupViewsCommand _closeViewCommand;
    /// <summary>
    /// Playlist list built by the PlayListGroups getter and used by the select-all setter,
    /// UncheckAllPlaylists and UpdatePlaylist; null after Close until that getter runs again.
    /// </summary>
    private ObservableCollection<IPlayListGroupItem> _playListGroups;
    private ICommand _playlistCheckBoxChanged;

    /// <summary>
    /// Non-expired learning plans loaded by Init; their Display_In_SelfService flags are what
    /// UpdateLearningPlans stores.
    /// </summary>
    private ObservableCollection<LearningPlan> _learningPlans;
    private ICommand _learningPlanCheckBoxChanged;

    /// <summary>
    /// Null means not yet read from configuration: each getter fills its field on first read, and
    /// Close sets these back to null so the next opening reloads them.
    /// </summary>
    private bool? _selectAllCourses;
    private bool? _selectAllPlayLists;
    private bool? _selectAllLearningPlans;

    /// <summary>
    /// Null until the getter loads it from configuration; Close resets it to null.
    /// </summary>
    private bool? _selfServiceAutomaticLogout;
    private string _selfServiceAutomaticLogoutLabel;
    private string _selfServiceAutomaticLogoutTimeoutLabel;
    /// <summary>
    /// Kept as raw text so invalid input stays in the box; null means not loaded yet, and Close
    /// resets it.
    /// </summary>
    private string _selfServiceAutomaticLogoutTimeoutTextBoxText;
    private string _selfServiceAutomaticLogoutTimeoutToolTipTextBlock;
    private string _selfServiceAutomaticLogoutToolTipTextBlock;
    private string _selfServiceAutomaticLogoutWarningLabel;
    private string _selfServiceAutomaticLogoutWarningTextBoxText;
    private string _selfServiceAutomaticLogoutWarningToolTipTextBlock;
    private bool? _selfServiceMode;
    private string _selfServiceModeChangesEffected;
    private string _selfServiceModeChangesEffectDownloads;
    private bool? _selfServiceRequireFacilitator;
    private bool? _kioskAllowRetakes;
    private string _selfServiceSettingsAdminModeInfo;
    private string _selfServiceSettingsAdminSubTitle;
    private string _selfServiceSettingsAdminTitle;
    private string _selfServiceSettingsAdminbtnShowAll;

    private string _selfServiceSettingsAdminbtncancel;

    private string _selfServiceSettingsAdminbtnsubmit;

    private string _selfServiceSettingsAdminlblMode;

    private string _selfServiceSettingsAdminlblRequireFacilitator;
    private ICommand _selfServiceSettingsCloseCommand;
    private ISelfServiceSettingsControlPanelViewCommand _selfServiceSettingsControlPanelViewCommand;
    /// <summary>
    /// Set only by SaveData and cleared by Close; drives the error message visibility.
    /// </summary>
    private bool _selfServiceSettingsErrorMessageTextBlockVisibility;
    private ICommand _selfServiceSettingsSaveCommand;
    /// <summary>
    /// Set by AutomaticTimeOutValid; these flags only color the fields and block saving while
    /// automatic logout is on.
    /// </summary>
    private bool _selfServiceTimeOutError;
    private bool _selfServiceWarningError;
    private string _setFacilitatorButtonText;
    private string _setFacilitatorButtonToolTip;

    /// <summary>
    ///     SelfServiceSettingsViewModel constructor
    /// </summary>
    /// <param name="containerProvider"></param>
    /// <param name="rm"></param>
    /// <param name="msgFile"></param>
    /// <param name="sisConfig"></param>
    /// <param name="customLogger"></param>
    /// <param name="dbLearningPlans"></param>
    public SelfServiceSettingsViewModel(IContainerProvider containerProvider, IRegionManager rm, IMessages msgFile,
        IQuatetroConfig sisConfig, ICustomLogger customLogger, IDbLearningPlans dbLearningPlans)
    {
        _containerProvider = containerProvider;
        _msgFile = msgFile;
        _sisConfig = sisConfig;
        _customLogger = customLogger;
        _regionManager = rm;
        _dbLearningPlans = dbLearningPlans;
        // The error text is split before Init so it is ready for the first binding. The learning
        // plans are loaded here, and Close loads them again.
        CreateErrorMessage();
        
        Init();
    }

    /// <summary>
    /// Loads the non-expired learning plans into the backing field and notifies the view; Close
    /// calls it again, so a reopened dialog drops unsaved plan edits.
    /// </summary>
    public void Init()
    {
        _learningPlans = _dbLearningPlans.GetLearningPlansNotExpired();
        RaisePropertyChanged("LearningPlans");
    }

    /// <summary>
    ///     Gets thePlaylistTree's from the ContainerProvider
    /// </summary>
    /// <returns>PlaylistTree Collection</returns>
    public ObservableCollection<object> PlaylistTrees => _containerProvider.Resolve<ObservableCollection<object>>("PlaylistTree");
    
    /// <summary>
    /// Text before and after the image marker in the settings error message, filled by
    /// CreateErrorMessage.
    /// </summary>
    public string SelfServiceSettingErrorMessagePreTextBlockText { get; set; }
    public string SelfServiceSettingErrorMessagePostTextBlockText { get; set; }

    /// <summary>
    ///     Gets the color of the SelfServiceTimeOutError
    /// </summary>
    public Brush SelfServiceTimeOutError
    {
        get
        {
            // Default brush built from a hex color string; a new converter and brush are created
            // on every read.
            var c = (Brush)new BrushConverter().ConvertFrom("#43596E");

            // Red only when validation failed and automatic logout is on, so a bad value is not
            // flagged while the feature is off; the SelfServiceAutomaticLogout setter raises this
            // property so the color follows the checkbox.
            if (_selfServiceTimeOutError && SelfServiceAutomaticLogout)
                c = Brushes.Red;

            return c;
        }
    }

    /// <summary>
    ///     Gets the color of the SelfServiceWarningError
    /// </summary>
    public Brush SelfServiceWarningError
    {
        get
        {
            // Same rule as the timeout brush, using the warning flag.
            var c = (Brush)new BrushConverter().ConvertFrom("#43596E");

            if (_selfServiceWarningError && SelfServiceAutomaticLogout)
                c = Brushes.Red;

            return c;
        }
    }

    /// <summary>
    ///     Gets the ToolTip for view test
    /// </summary>
    public string SelfServiceSettingsViewTestIconTooltip => _msgFile.getMessage("Test");

    /// <summary>
    ///     Gets the ToolTip for evaluations
    /// </summary>
    public string SelfServiceSettingsEvaluationIconTooltip => _msgFile.getMessage("CourseViewEvaluationIconTooltip");

    /// <summary>
    ///     Gets the ToolTip for Require Facilitator
    /// </summary>
    public string SelfServiceSettingsRequireFacilitatorIconTooltip =>
        _msgFile.getMessage("SelfServiceSettingsAdminRequireFacilitatorToolTip");

    /// <summary>
    ///     Gets the visibility flag for the settings error message
    /// </summary>
    public Visibility SelfServiceSettingsErrorMessageTextBlockVisibility =>
        _selfServiceSettingsErrorMessageTextBlockVisibility ? Visibility.Visible : Visibility.Hidden;

    /// <summary>
    ///     Gets the button label for show all
    /// </summary>
    public string SelfServiceSettingsAdminbtnShowAll =>
        _selfServiceSettingsAdminbtnShowAll ?? (_selfServiceSettingsAdminbtnShowAll = _msgFile.getMessage("ShowAll"));

    /// <summary>
    ///     Gets the SelfServiceSettings Title
    /// </summary>
    public string SelfServiceSettingsAdminTitle => _selfServiceSettingsAdminTitle ?? (_selfServiceSettingsAdminTitle =
        _msgFile.getMessage("SelfServiceSettingsAdminTitle"));

    /// <summary>
    ///     Gets the SelfServiceSettings SubTitle
    /// </summary>
    public string SelfServiceSettingsAdminSubTitle => _selfServiceSettingsAdminSubTitle ?? (_selfServiceSettingsAdminSubTitle =
        _msgFile.getMessage("KioskSettingsHelp"));

    /// <summary>
    ///     Gets the Cancel Button label
    /// </summary>
    public string SelfServiceSettingsAdminbtncancel => _selfServiceSettingsAdminbtncancel ?? (_selfServiceSettingsAdminbtncancel =
        _msgFile.getMessage("Cancel"));

    /// <summary>
    ///     Gets the OK button label
    /// </summary>
    public string SelfServiceSettingsAdminbtnsubmit => _selfServiceSettingsAdminbtnsubmit ?? (_selfServiceSettingsAdminbtnsubmit =
        _msgFile.getMessage("OK"));

    /// <summary>
    ///     Gets the Set Mode Label
    /// </summary>
    public string SelfServiceSettingsAdminlblMode => _selfServiceSettingsAdminlblMode ?? (_selfServiceSettingsAdminlblMode =
        _msgFile.getMessage("SelfServiceSettingsAdminlblMode"));

    /// <summary>
    ///     Gets the Require Facilitator Label
    /// </summary>
    public string SelfServiceSettingsAdminlblRequireFacilitator => _selfServiceSettingsAdminlblRequireFacilitator ??
        (_selfServiceSettingsAdminlblRequireFacilitator =
            _msgFile.getMessage("SelfServiceSettingsAdminlblRequireFacilitator"));

    /// <summary>
    ///     Gets the SelfServiceSettings message
    /// </summary>
    public string SelfServiceSettingsAdminModeInfo => _selfServiceSettingsAdminModeInfo ?? (_selfServiceSettingsAdminModeInfo =
        _msgFile.getMessage("SelfServiceSettingsAdminModeInfo"));

    /// <summary>
    ///     Gets the SelfServiceSettings message
    /// </summary>
    public string SelfServiceModeChangesEffected => _selfServiceModeChangesEffected ?? (_selfServiceModeChangesEffected =
        _msgFile.getMessage("RestartAndApplyChangesMessage"));

    /// <summary>
    ///     Gets the SelfServiceSettings message with respect to downloads
    /// </summary>
    public string SelfServiceModeChangesEffectDownloads =>
        _selfServiceModeChangesEffectDownloads ?? (_selfServiceModeChangesEffectDownloads =
            _msgFile.getMessage("CourseDownloadsWillBeStoppedMessage"));

    /// <summary>
    ///     Gets or sets the Select All Playlists flag
    /// </summary>
    public bool SelectAllPlayLists
    {
        get
        {
            // Read once from configuration: "yes" in any letter case gives true, while "no" and
            // any other text give false; the value stays cached until Close.
            if (!_selectAllPlayLists.HasValue)
                switch (_sisConfig.getConfigValue("//training_module//selfservice_select_all_playlists").ToLower())
                {
                    case "yes":
                        _selectAllPlayLists = true;
                        break;

                    case "no":
                        _selectAllPlayLists = false;
                        break;

                    default:
                        _selectAllPlayLists = false;
                        break;
                }

            return Convert.ToBoolean(_selectAllPlayLists);
        }
        set
        {
            // Uses _playListGroups, which the PlayListGroups getter builds and Close sets to null,
            // so that getter must have run since the last Close.
            _selectAllPlayLists = value;
            var atLeastOneExists = true;

            // Checking select-all marks every playlist.
            if (Convert.ToBoolean(_selectAllPlayLists))
                _playListGroups.ToList().ForEach(x => x.IsInSelfService = Convert.ToBoolean(_selectAllPlayLists));
            else
            {
                // Unchecking select-all clears the playlists only when all of them are still
                // checked, which is the case when the select-all box itself was unchecked. When
                // UncheckAllPlaylists clears select-all after one playlist was unchecked, that
                // playlist is already false, so the others keep their state. Example: three
                // checked playlists, one is unchecked; select-all becomes false and the other two
                // stay checked.
                foreach (var plg in _playListGroups.ToList())
                    if (!plg.IsInSelfService)
                        atLeastOneExists = false;
                if (atLeastOneExists)
                    _playListGroups.ToList().ForEach(x => x.IsInSelfService = Convert.ToBoolean(_selectAllPlayLists));
            }

            RaisePropertyChanged(nameof(SelectAllPlayLists));
        }
    }

    /// <summary>
    ///     Gets or sets the Select All Courses flag
    /// </summary>
    public bool SelectAllCourses
    {
        get
        {
            // Same lazy yes/no load as SelectAllPlayLists; this flag changes no items here and is
            // only stored by SaveData.
            if (!_selectAllCourses.HasValue)
                switch (_sisConfig.getConfigValue("//training_module//selfservice_select_all_courses").ToLower())
                {
                    case "yes":
                        _selectAllCourses = true;
                        break;

                    case "no":
                        _selectAllCourses = false;
                        break;

                    default:
                        _selectAllCourses = false;
                        break;
                }

            return Convert.ToBoolean(_selectAllCourses);
        }
        set
        {
            _selectAllCourses = value;

            RaisePropertyChanged(nameof(SelectAllCourses));
        }
    }

    /// <summary>
    ///     Gets or sets the Select All Learning Plans flag
    /// </summary>
    public bool SelectAllLearningPlans
    {
        get
        {
            // Returns the cached value at once; otherwise loads it with the same yes/no rule.
            if (_selectAllLearningPlans.HasValue) return Convert.ToBoolean(_selectAllLearningPlans);
            switch (_sisConfig.getConfigValue("//training_module//selfservice_select_all_learningplans").ToLower())
            {
                case "yes":
                    _selectAllLearningPlans = true;
                    break;

                case "no":
                    _selectAllLearningPlans = false;
                    break;

                default:
                    _selectAllLearningPlans = false;
                    break;
            }

            return Convert.ToBoolean(_selectAllLearningPlans);
        }
        set
        {
            // Display_In_SelfService is an integer flag written as 1 or 0; Convert.ToBoolean
            // treats any nonzero value as true.
            _selectAllLearningPlans = value;
            var atLeastOneExists = true;
            if (Convert.ToBoolean(_selectAllLearningPlans))
                _learningPlans.ToList().ForEach(x => x.Display_In_SelfService = Convert.ToBoolean(_selectAllLearningPlans) ? 1 : 0);
            else
            {
                // Same rule as for playlists: unchecking select-all clears every plan only when
                // all of them were checked.
                foreach (var plan in _learningPlans.ToList())
                    if (!Convert.ToBoolean(plan.Display_In_SelfService))
                        atLeastOneExists = false;
                if (atLeastOneExists)
                    _learningPlans.ToList().ForEach(x => x.Display_In_SelfService = Convert.ToBoolean(_selectAllLearningPlans) ? 1 : 0);
            }
            RaisePropertyChanged(nameof(SelectAllLearningPlans));
            // LearningPlans hands out a new collection on each read, so raising it makes the view
            // rebind and show the changed flags.
            RaisePropertyChanged(nameof(LearningPlans));
        }
    }

    /// <summary>
    ///     Gets or sets the Button for Set Self Service Mode
    /// </summary>
    public bool SelfServiceMode
    {
        get
        {
            // Same lazy yes/no load; SaveData compares this field with the stored mode to decide
            // whether the restart question is needed.
            if (!_selfServiceMode.HasValue)
                switch (_sisConfig.getConfigValue("//training_module//selfservice_mode").ToLower())
                {
                    case "yes":
                        _selfServiceMode = true;
                        break;

                    case "no":
                        _selfServiceMode = false;
                        break;

                    default:
                        _selfServiceMode = false;
                        break;
                }

            return Convert.ToBoolean(_selfServiceMode);
        }
        set
        {
            // Only the field changes here; SaveData writes the configuration.
            _selfServiceMode = value;
            RaisePropertyChanged(nameof(SelfServiceMode));
        }
    }

    /// <summary>
    ///     Gets or sets the Button Text for Set Facilitator
    /// </summary>
    public string SetFacilitatorButtonText
    {
        // Cached after the first message lookup; a value set later replaces it.
        get => _setFacilitatorButtonText ?? (_setFacilitatorButtonText = _msgFile.getMessage("SetFacilitator"));
        set
        {
            _setFacilitatorButtonText = value;
            RaisePropertyChanged(nameof(SetFacilitatorButtonText));
        }
    }

    /// <summary>
    ///     Gets or sets the Tool Tip for Set Facilitator Button
    /// </summary>
    public string SetFacilitatorButtonToolTip
    {
        get => _setFacilitatorButtonToolTip ?? (_setFacilitatorButtonToolTip = _msgFile.getMessage("SetDefaultFacilitatorKioskMode"));
        set
        {
            _setFacilitatorButtonToolTip = value;
            RaisePropertyChanged(nameof(SetFacilitatorButtonToolTip));
        }
    }

    /// <summary>
    ///     Gets the label for the automatic logout feature
    /// </summary>
    public string SelfServiceAutomaticLogoutLabel =>
        _selfServiceAutomaticLogoutLabel ?? (_selfServiceAutomaticLogoutLabel = _msgFile.getMessage("AutomaticLogoutColon"));

    /// <summary>
    ///     Gets the message for the tool tip in Automatic Logout
    /// </summary>
    public string SelfServiceAutomaticLogoutToolTipTextBlock => _selfServiceAutomaticLogoutToolTipTextBlock ??
                                                                (_selfServiceAutomaticLogoutToolTipTextBlock =
                                                                    _msgFile.getMessage(
                                                                        "SelfServiceAutomaticLogoutToolTip"));

    /// <summary>
    ///     Gets or sets the value of the automatic logout check
    /// </summary>
    public bool SelfServiceAutomaticLogout
    {
        get
        {
            // Same lazy yes/no load as the other flags.
            if (!_selfServiceAutomaticLogout.HasValue)
                switch (
                    _sisConfig.getConfigValue("//training_module//selfservice_automatic_logout").ToLower())
                {
                    case "yes":
                        _selfServiceAutomaticLogout = true;
                        break;

                    case "no":
                        _selfServiceAutomaticLogout = false;
                        break;

                    default:
                        _selfServiceAutomaticLogout = false;
                        break;
                }

            return Convert.ToBoolean(_selfServiceAutomaticLogout);
        }
        set
        {
            // Both brush properties are raised because their red state depends on this flag.
            _selfServiceAutomaticLogout = value;
            RaisePropertyChanged(nameof(SelfServiceWarningError));
            RaisePropertyChanged(nameof(SelfServiceTimeOutError));
            RaisePropertyChanged(nameof(SelfServiceAutomaticLogout));
        }
    }

    /// <summary>
    ///     Gets the label for Automatic logout timeout
    /// </summary>
    public string SelfServiceAutomaticLogoutTimeoutLabel =>
        _selfServiceAutomaticLogoutTimeoutLabel ?? (_selfServiceAutomaticLogoutTimeoutLabel =
            _msgFile.getMessage("WordTimeoutMinutes"));

    /// <summary>
    ///     Gets the label for Automatic logout warning
    /// </summary>
    public string SelfServiceAutomaticLogoutWarningLabel => _selfServiceAutomaticLogoutWarningLabel ??
                                                            (_selfServiceAutomaticLogoutWarningLabel =
                                                                _msgFile.getMessage("WarningSeconds"));

    /// <summary>
    ///     Gets or sets the Automatic Logout timeout value
    /// </summary>
    public string SelfServiceAutomaticLogoutTimeoutTextBoxText
    {
        get
        {
            // On first read the value comes from configuration and is assigned through the setter,
            // so AutomaticTimeOutValid runs. Text that does not parse to a positive number becomes
            // "5": empty or non-numeric text gives 0 from TryParse, and "5" is used instead.
            if (_selfServiceAutomaticLogoutTimeoutTextBoxText == null)
            {
                SelfServiceAutomaticLogoutTimeoutTextBoxText = _sisConfig.getConfigValue("//training_module//selfservice_automatic_logout_timeout");
                int.TryParse(_selfServiceAutomaticLogoutTimeoutTextBoxText, out var value);
                // A value above 999 parses and is kept here, then fails the pattern in
                // AutomaticTimeOutValid and is shown as an error.
                if (value <= 0)
                    SelfServiceAutomaticLogoutTimeoutTextBoxText = "5";
            }

            return _selfServiceAutomaticLogoutTimeoutTextBoxText;
        }
        set
        {
            // The field is set before validation. The warning getter called next may load its own
            // value through its setter; that setter reads this getter back and finds the field
            // filled, so the two lazy loads end instead of recursing.
            _selfServiceAutomaticLogoutTimeoutTextBoxText = value;
            AutomaticTimeOutValid(_selfServiceAutomaticLogoutTimeoutTextBoxText, SelfServiceAutomaticLogoutWarningTextBoxText);
            RaisePropertyChanged(nameof(SelfServiceAutomaticLogoutTimeoutTextBoxText));
        }
    }

    /// <summary>
    ///     Gets or sets the Automatic Logout warning value
    /// </summary>
    public string SelfServiceAutomaticLogoutWarningTextBoxText
    {
        get
        {
            // Loaded like the timeout, but any value under 30, including text that fails to parse,
            // is replaced by "30".
            if (_selfServiceAutomaticLogoutWarningTextBoxText == null)
            {
                SelfServiceAutomaticLogoutWarningTextBoxText = _sisConfig.getConfigValue("//training_module//selfservice_automatic_logout_warning");
                int.TryParse(_selfServiceAutomaticLogoutWarningTextBoxText, out var value);
                if (value < 30)
                    SelfServiceAutomaticLogoutWarningTextBoxText = "30";
            }

            return _selfServiceAutomaticLogoutWarningTextBoxText;
        }
        set
        {
            _selfServiceAutomaticLogoutWarningTextBoxText = value;
            AutomaticTimeOutValid(SelfServiceAutomaticLogoutTimeoutTextBoxText, _selfServiceAutomaticLogoutWarningTextBoxText);
            RaisePropertyChanged(nameof(SelfServiceAutomaticLogoutWarningTextBoxText));
        }
    }

    /// <summary>
    ///     Gets the message for the tool tip Automatic Logout in Minutes
    /// </summary>
    public string SelfServiceAutomaticLogoutTimeoutToolTipTextBlock => _selfServiceAutomaticLogoutTimeoutToolTipTextBlock ??
                                                                       (_selfServiceAutomaticLogoutTimeoutToolTipTextBlock =
                                                                           _msgFile.getMessage(
                                                                               "SelfServiceAutomaticLogoutTimeoutToolTip"));

    /// <summary>
    ///     Gets the message for the tool tip Automatic Logout warning
    /// </summary>
    public string SelfServiceAutomaticLogoutWarningToolTipTextBlock =>
        _selfServiceAutomaticLogoutWarningToolTipTextBlock ?? (_selfServiceAutomaticLogoutWarningToolTipTextBlock =
            _msgFile.getMessage("SelfServiceAutomaticLogoutWarningToolTip"));


    /// <summary>
    ///     Gets the learningPlans available
    /// </summary>
    public ObservableCollection<LearningPlan> LearningPlans
    {
        get
        {
            // When plans are cached, each read returns a new collection filled from _learningPlans
            // rather than the cached collection itself, so raising this property gives the view a
            // fresh instance.
            if (_learningPlans != null)
            {
                var learningPlansList = new ObservableCollection<LearningPlan>();
                learningPlansList.AddRange(_learningPlans);

                 return learningPlansList;
            }
            
            // Only reached while _learningPlans is null; on that read the loaded collection itself
            // is cached and returned.
            _learningPlans = _dbLearningPlans.GetLearningPlansNotExpired();
            
            return _learningPlans;
        }
    }

    /// <summary>
    ///     Gets the PlayListGroups that are available
    /// </summary>
    public ObservableCollection<IPlayListGroupItem> PlayListGroups
    {
        get
        {
            // Rebuilt on every read, replacing the list that the select-all setter,
            // UncheckAllPlaylists and UpdatePlaylist use; checkbox changes made on an earlier list
            // are not carried over.
            _playListGroups = new ObservableCollection<IPlayListGroupItem>();

            // The mode is read from a configuration resolved from the container, not from the
            // cached SelfServiceMode flag, so an unsaved mode change does not switch the source.
            var SsConfig = _containerProvider.Resolve<IQuatetroConfig>();
            var SelfServiceMode = SsConfig.getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase);

            // In self-service mode the collection registered as "PlaylistGroup" is used, otherwise
            // the "PlaylistTree" collection from PlaylistTrees.
            if (SelfServiceMode)
            {
                foreach (ITreeItem tree in _containerProvider.Resolve<ObservableCollection<object>>("PlaylistGroup"))
                    if (tree.ItemName != "Last Playlist")
                    {
                        // Each menu course is copied into a new item carrying its name, icons and
                        // evaluation and test UI values; the entry named "Last Playlist" is
                        // skipped.
                        var courses = tree.MenuCourseItems.Select(menuItem => new PlayListMenuCourseItem
                            {
                                CourseName = menuItem.CourseName, CourseIcon = menuItem.CourseIcon, CourseSvgIcon = menuItem.CourseSvgIcon,
                                CourseEvalUI = menuItem.CourseEvalUi, CourseTestUI = menuItem.CourseTestUi
                            })
                            .ToObservableCollection<IPlayListMenuCourseItem>();

                        // A playlist starts checked when select-all is on or the tree item is
                        // already in self-service; reading SelectAllPlayLists may load that flag
                        // from configuration.
                        _playListGroups.Add(new PlayListGroupItem
                        {
                            ItemName = tree.ItemName, IsInSelfService = SelectAllPlayLists || tree.IsInSelfService, PlayListMenuCourseItems = courses
                        });
                    }
            }
            else
            {
                foreach (ITreeItem tree in PlaylistTrees)
                    if (tree.ItemName != "Last Playlist")
                    {
                        var courses = tree.MenuCourseItems.Select(menuItem => new PlayListMenuCourseItem
                            {
                                CourseName = menuItem.CourseName, CourseIcon = menuItem.CourseIcon, CourseSvgIcon = menuItem.CourseSvgIcon,
                                CourseEvalUI = menuItem.CourseEvalUi, CourseTestUI = menuItem.CourseTestUi
                            })
                            .ToObservableCollection<IPlayListMenuCourseItem>();

                        // Same mapping as in the self-service branch.
                        _playListGroups.Add(new PlayListGroupItem
                        {
                            ItemName = tree.ItemName, IsInSelfService = SelectAllPlayLists || tree.IsInSelfService, PlayListMenuCourseItems = courses
                        });
                    }
            }
            return _playListGroups;
        }
    }

    /// <summary>
    ///     Gets or sets the Kiosk mode Allow Retakes flag
    /// </summary>
    public bool KioskAllowRetakes
    {
        get
        {
            // Same lazy yes/no load as the other flags; Close does not reset this field.
            if (!_kioskAllowRetakes.HasValue)
                switch (_sisConfig.getConfigValue("//training_module//kiosk_allow_retakes").ToLower())
                {
                    case "yes":
                        _kioskAllowRetakes = true;
                        break;

                    case "no":
                        _kioskAllowRetakes = false;
                        break;

                    default:
                        _kioskAllowRetakes = false;
                        break;
                }

            return Convert.ToBoolean(_kioskAllowRetakes);
        }
        set
        {
            // Unlike most settings here, the value is written to configuration at once rather than
            // in SaveData, so Cancel does not undo it.
            _kioskAllowRetakes = value;
            RaisePropertyChanged(nameof(KioskAllowRetakes));

            _sisConfig.UpdateConfigValue("//training_module//kiosk_allow_retakes", value ? "yes" : "no");
        }
    }

    /// <summary>
    ///     Gets or sets the value of the REquire facilitator flag
    /// </summary>
    public bool SelfServiceRequireFacilitator
    {
        get
        {
            // On the first read with "yes", the user list is checked for a flagged facilitator.
            // When there is none, the facilitator stored in the database is looked up and the list
            // entry with the same student number is marked, so the list agrees with the setting
            // when the view loads.
            if (!_selfServiceRequireFacilitator.HasValue)
            {
               var setting = _sisConfig.getConfigValue("//training_module//selfservice_require_facilitator").ToLower();

               switch (setting)
               {
                   case "yes":
                        _selfServiceRequireFacilitator = true;

                        // Make sure that there is a facilitator user and it is set when loading the view at startup
                        var facilitatorUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
                                                    .FirstOrDefault(p => p.IsFacilitator);
                        if (facilitatorUser == null)
                        {
                            var kioskUser = _containerProvider.Resolve<IDbUser>("DBuser").GetFacilitatorFromDB();
                            if (kioskUser != null)
                            {
                                var tempUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
                                    .FirstOrDefault(p => p.StudentNumber == kioskUser.StudentNumber);

                                // If no list entry has that student number, nothing is marked.
                                tempUser?.UpdateFacilitatorEnrollment(true);
                            }
                        }

                        break;
                    case "no":
                        _selfServiceRequireFacilitator = false;
                        break;
                    default:
                        _selfServiceRequireFacilitator = false;
                        break;
                }
            }

            return Convert.ToBoolean(_selfServiceRequireFacilitator);
        }
        set
        {
            // Checking runs the set-facilitator flow, which stores the playlist choices and opens
            // the facilitator view; no config value is written by this setter in that case.
            _selfServiceRequireFacilitator = value;

            if (value)
            {
                SetFacilitatorButtonCommand.Execute(null);
            }
            else
            {
                // Unchecking clears the facilitator in the user view model, unflags the user and
                // writes "no" immediately, so Cancel does not undo it.
                _containerProvider.Resolve<IUserViewModel>().FacilitatorUser = null;
                var facilitatorUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
                    .FirstOrDefault(p => p.IsFacilitator);
                facilitatorUser?.UpdateFacilitatorEnrollment(false);
                _sisConfig.UpdateConfigValue("//training_module//selfservice_require_facilitator", "no");
            }

            RaisePropertyChanged(nameof(SelfServiceRequireFacilitator));
        }
    }

    /// <summary>
    ///     Gets the Command for the close button in SelfServiceSettings
    /// </summary>
    public ICommand SelfServiceSettingsControlPanelViewCommand => _selfServiceSettingsControlPanelViewCommand ??
                                                                  (_selfServiceSettingsControlPanelViewCommand =
                                                                      _containerProvider
                                                                          .Resolve<ISelfServiceSettingsControlPanelViewCommand>());

    /// <summary>
    ///     Gets the Command for the Cancel button in SelfServiceSettings
    /// </summary>
    public ICommand SelfServiceSettingsCloseCommand =>
        _selfServiceSettingsCloseCommand ?? (_selfServiceSettingsCloseCommand =
            new DelegateCommand(Close));


    /// <summary>
    ///     Gets the Command for the save button in SelfServiceSettings
    /// </summary>
    public ICommand SelfServiceSettingsSaveCommand =>
        _selfServiceSettingsSaveCommand ?? (_selfServiceSettingsSaveCommand =
            new DelegateCommand(SaveData));

    /// <summary>
    ///     Gets the command for the Playlist checkbox
    /// </summary>
    public ICommand CheckBoxChanged =>
            _playlistCheckBoxChanged ?? (_playlistCheckBoxChanged =
            new DelegateCommand<object>(UncheckAllPlaylists));

    /// <summary>
    ///     Gets the command for the Learning Plan checkbox
    /// </summary>
    public ICommand LearningPlanCheckBoxChanged =>
        _learningPlanCheckBoxChanged ?? (_learningPlanCheckBoxChanged =
            new DelegateCommand<object>(UncheckAllLearningPlans));

    /// <summary>
    ///     Gets the command for Set Facilitator
    /// </summary>
    public ICommand SetFacilitatorButtonCommand => new DelegateCommand(SetFacilitator);

    /// <summary>
    ///     Gets the Command for the close button in Windows
    /// </summary>
    public ICommand CloseViewCommand =>
        _closeViewCommand ?? (_closeViewCommand = _containerProvider.Resolve<IClosePopupViewsCommand>());

    /// <summary>
    ///     Splits the settings error message from the message file into the text before and after the image marker
    /// </summary>
    private void CreateErrorMessage()
    {
        try
        {
            // Without a message file nothing is split and both texts stay null.
            if (_msgFile != null)
            {
                // The pattern matches the literal "[img]" marker; the text before it becomes the
                // pre text and the text after the first marker the post text. With no marker the
                // split has one part, so indexing the second throws and is logged. The pre text
                // then holds the whole message and the post text stays null.
                var splitMessage = Regex.Split(_msgFile.getMessage("SelfServiceSettingsError"), "\\[img\\]");

                SelfServiceSettingErrorMessagePreTextBlockText = splitMessage[0];
                SelfServiceSettingErrorMessagePostTextBlockText = splitMessage[1];
            }
        }
        catch (Exception E)
        {
            _customLogger.LogException(E);
        }
    }

    /// <summary>
    ///     Checks the passed in timeout and warning value and determines if they are within the limits of
    ///     this application
    /// </summary>
    /// <param name="timeoutValue">String value for the automatic logout feature</param>
    /// <param name="warningValue">String value for the warning logout feature</param>
    private void AutomaticTimeOutValid(string timeoutValue, string warningValue)
    {
        // Both values must be whole numbers from 1 to 999 with no leading zero or sign; "0", "05"
        // and "1000" all fail.
        _selfServiceTimeOutError = !Regex.IsMatch(timeoutValue, "^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])$");
        // The warning also has a minimum of 30; Convert.ToInt32 is only reached after the pattern
        // matched, because || stops at the first true operand.
        _selfServiceWarningError = !Regex.IsMatch(warningValue, "^([1-9]|[1-9][0-9]|[1-9][0-9][0-9])$") ||
                                   Convert.ToInt32(warningValue) < 30;

        // Only when both pass is the warning compared with the timeout, which is in minutes while
        // the warning is in seconds; the warning must be shorter. Example: timeout 1 with warning
        // 60 gives 60 s minus 60 s = 0, an error. Timeout 1 with warning 45 leaves 15 s and is
        // valid. A warning of 999 needs a timeout of at least 17 minutes (1020 s).
        if (_selfServiceTimeOutError == false && _selfServiceWarningError == false)
        {
            var timeoutSpan = TimeSpan.FromMinutes(double.Parse(timeoutValue));
            var warningSpan = TimeSpan.FromSeconds(double.Parse(warningValue));
            _selfServiceWarningError = !(timeoutSpan.Subtract(warningSpan).TotalMinutes > 0);
        }

        // Raised so both brushes repaint with the new flags.
        RaisePropertyChanged(nameof(SelfServiceWarningError));
        RaisePropertyChanged(nameof(SelfServiceTimeOutError));
    }

    /// <summary>
    ///     Method to set the selected playlist as the facilitator playlist
    /// </summary>
    private void SetFacilitator()
    {
        try
        {
            // UpdatePlaylist logs its own errors, so the facilitator view still opens when storing
            // the playlists failed.
            UpdatePlaylist();
            
            var facilitatorView = _containerProvider.Resolve<ISingleUserFacilitatorViewCommand>();
            facilitatorView.Execute(null);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }

    /// <summary>
    ///     Updates playlist based on saved data to file or database
    /// </summary>
    private void UpdatePlaylist()
    {
        try
        {
            // Keys are playlist names. Two playlists with the same name make ToDictionary throw,
            // and a null list after Close makes the call fail too; in both cases the exception is
            // logged and nothing is updated.
            var options = _playListGroups.ToDictionary(p => p.ItemName, p => p.IsInSelfService);
            var playlistList = _containerProvider.Resolve<IPlayList>("PlaylistList");
            playlistList.UpdatePlaylist(options, _containerProvider);
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    /// <summary>
    ///     Updates learning plans based on saved data to file or database
    /// </summary>
    private void UpdateLearningPlans()
    {
        try
        {
            // Keys are plan IDs and values are true for any nonzero Display_In_SelfService; a
            // duplicate ID throws and is logged without updating.
            var options = _learningPlans.ToDictionary(p => p.LearningPlanID, p => Convert.ToBoolean(p.Display_In_SelfService));
            _dbLearningPlans.UpdateLearningPlansSelfService(options);
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    /// <summary>
    ///     Alters the checkbox select all on and off for for each playlist when an event occurs
    /// </summary>
    private void UncheckAllPlaylists(object parameter)
    {
        // The parameter is the playlist whose checkbox changed; the cast expects a
        // PlayListGroupItem.
        if (parameter != null)
        {
            var selectedPlaylist = (PlayListGroupItem)parameter;
            // An unchecked playlist clears select-all; its setter then leaves the other playlists
            // alone because one is already unchecked.
            if (!Convert.ToBoolean(selectedPlaylist.IsInSelfService))
            {
                SelectAllPlayLists = false;
                return;
            }
            // When the last unchecked playlist is checked again, select-all turns on; its setter
            // marks every playlist, and all of them are already marked.
            if (_playListGroups.All(x => Convert.ToBoolean(x.IsInSelfService))) SelectAllPlayLists = true;
        }
        else
        {
            _customLogger.Log("Null parameter in UncheckAllPlaylists, SelfServiceSettingsViewModel.", Category.Info, Priority.Medium);
        }
    }

    /// <summary>
    ///     Alters the checkbox select all on and off for for each learning plan when an event occurs
    /// </summary>
    private void UncheckAllLearningPlans(object parameter)
    {
        if (parameter != null)
        {
            // Same rule as for playlists. After select-all is cleared, the All test below fails
            // because this plan is unchecked, so the flag is not set back on.
            var selectedLearningPlan = (LearningPlan)parameter;
            if (!Convert.ToBoolean(selectedLearningPlan.Display_In_SelfService))
                SelectAllLearningPlans = false;
            if (_learningPlans.All(x => Convert.ToBoolean(x.Display_In_SelfService))) SelectAllLearningPlans = true;
        }
        else
        {
            _customLogger.Log("Null parameter in UncheckAllLearningPlans, SelfServiceSettingsViewModel.", Category.Info, Priority.Medium);
        }
    }

    /// <summary>
    ///     Saving data to the file
    /// </summary>
    public void SaveData()
    {
        // Errors block saving only while automatic logout is on; with it off, invalid timeout or
        // warning text is not checked here and is still written below.
        _selfServiceSettingsErrorMessageTextBlockVisibility =
            (SelfServiceAutomaticLogout && (_selfServiceTimeOutError || _selfServiceWarningError));

        RaisePropertyChanged(nameof(SelfServiceSettingsErrorMessageTextBlockVisibility));

        // On an error nothing is stored and the dialog stays open with the message shown.
        if (_selfServiceSettingsErrorMessageTextBlockVisibility)
            return;
        try
        {
            // Playlists and learning plans are stored first; each logs its own errors, so the
            // config values below are still written if one of them fails.
            UpdatePlaylist();
            UpdateLearningPlans();
            // Flags are written from the fields. A field that was never read is null,
            // Convert.ToBoolean gives false for it, and "no" is written.
            _sisConfig.UpdateConfigValue("//training_module//selfservice_select_all_courses", Convert.ToBoolean(_selectAllCourses) ? "yes" : "no");
            _sisConfig.UpdateConfigValue("//training_module//selfservice_select_all_playlists", Convert.ToBoolean(_selectAllPlayLists) ? "yes" : "no");
            _sisConfig.UpdateConfigValue("//training_module//selfservice_select_all_learningplans", Convert.ToBoolean(_selectAllLearningPlans) ? "yes" : "no");
            _sisConfig.UpdateConfigValue("//training_module//selfservice_automatic_logout", Convert.ToBoolean(_selfServiceAutomaticLogout) ? "yes" : "no");
            // Timeout and warning are stored as the entered text.
            _sisConfig.UpdateConfigValue("//training_module//selfservice_automatic_logout_timeout", _selfServiceAutomaticLogoutTimeoutTextBoxText);
            _sisConfig.UpdateConfigValue("//training_module//selfservice_automatic_logout_warning", _selfServiceAutomaticLogoutWarningTextBoxText);

            // When the stored mode equals the edited one no restart is needed, and the dialog just
            // closes.
            var existingSelfServiceMode =
                _sisConfig.getConfigValue("//training_module//selfservice_mode").ToLower()
                    .Equals("yes");
            if (existingSelfServiceMode.Equals(_selfServiceMode))
            {
                Close();
                return;
            }
            // The new mode is written before asking. A cancel reply in
            // HandleSelfServiceModeChangesMessageReply then writes the previous mode back.
            _sisConfig.UpdateConfigValue("//training_module//selfservice_mode", Convert.ToBoolean(_selfServiceMode) ? "yes" : "no");

            // If a course download is in progress the user is told that it will be stopped by the restart
            var downloadInProgress = _containerProvider.Resolve<ObservableCollection<IDbCourse>>("CoursesToDownload")
                .Where(p => p.FileSelectedToDownload).Any();

            // Restart maps to Yes and Cancel to Cancel; the answer comes back through
            // OnCompleteAction to HandleSelfServiceModeChangesMessageReply.
            var eventAggregator = _containerProvider.Resolve<Prism.Events.IEventAggregator>();
            var message = new MessageBoxEventParameters
            {
                WindowTitle = _msgFile.getMessage("Question"),
                MessageText = SelfServiceModeChangesEffected + (downloadInProgress ? Environment.NewLine + SelfServiceModeChangesEffectDownloads : string.Empty),
                ButtonDefs = new Dictionary<string, CustomMessageBoxResult> {
                    { _msgFile.getMessage("Restart"), CustomMessageBoxResult.Yes },
                    { _msgFile.getMessage("Cancel"), CustomMessageBoxResult.Cancel }
                },
                WindowIcon = CustomMessageBoxIcon.Warning,
                OnCompleteAction = HandleSelfServiceModeChangesMessageReply
            };

            // SaveData returns right after publishing; the reply handler closes the dialog.
            eventAggregator.GetEvent<MessageBoxEvent>().Publish(message);
        }
        catch (Exception ex)
        {
            // Errors are logged through a logger resolved from the container.
            _containerProvider.Resolve<ICustomLogger>().LogException(ex);
        }
    }

    /// <summary>
    /// Handles the answer to the restart question after a mode change: Restart restarts with the
    /// new mode, and any other answer stores the old mode again.
    /// </summary>
    private void HandleSelfServiceModeChangesMessageReply(CustomMessageBoxResult? obj)
    {
        // The reply is only asked for when the mode changed, so the previous mode is the opposite.
        var previousSelfServiceMode = Convert.ToBoolean(_selfServiceMode) ? "no" : "yes";
        // The previous mode has to be worked out before this call, because Close sets
        // _selfServiceMode to null and Convert.ToBoolean would then give false.
        Close();
        try
        {
            if (obj.HasValue && obj == CustomMessageBoxResult.Yes)
            {
                // Wait cursor while the restart runs; the finally block clears it in every case.
                Mouse.OverrideCursor = Cursors.Wait;

                // IsRestart is set before the restart and set back to "No" if
                // RestartPlayerWithUpdates returns false.
                _sisConfig.IsRestart = "Yes";

                // The startup locale is copied into the default-locale key before restarting;
                // tempLocale holds the value read here and is written again on failure.
                var tempLocale = _sisConfig.getConfigValue("//startup//locale");
                _sisConfig.UpdateConfigValue("//startup//gbt_default_locale", _sisConfig.getConfigValue("//startup//locale"));

                var result = RestartUtils.RestartPlayerWithUpdates(true, false);
                // On failure the cursor and the restart flag are reset.
                if (!result)
                {
                    Mouse.OverrideCursor = null;

                    _sisConfig.IsRestart = "No";
                    _sisConfig.UpdateConfigValue("//startup//gbt_default_locale", tempLocale);
                }

            }
            else
            {
                // Any reply other than Restart, including closing the box, stores the previous
                // mode again.
                _sisConfig.UpdateConfigValue("//training_module//selfservice_mode", previousSelfServiceMode);
            }
        }
        catch (Exception ex)
        {
            _containerProvider.Resolve<ICustomLogger>().LogException(ex);
        }
        finally
        {
            Mouse.OverrideCursor = null;
        }
    }

    /// <summary>
    ///     Closes the View and resets all the local variables
    /// </summary>
    public void Close()
    {
        // Removes the first view of the control panel region when that region exists; with no
        // views there, nothing is removed.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
            var ctrlPanelRegion = _regionManager.Regions["CPRegionName"];
            if (ctrlPanelRegion.Views.Any())
                ctrlPanelRegion.Remove(ctrlPanelRegion.Views.First());
        }

        // Clearing the cached settings makes each getter reload from configuration the next time
        // the dialog opens, which drops unsaved edits; labels and _kioskAllowRetakes stay cached.
        _playListGroups = null;
        _selectAllCourses = null;
        _selectAllPlayLists = null;
        _selectAllLearningPlans = null;
        _selfServiceMode = null;
        _selfServiceRequireFacilitator = null;
        _selfServiceAutomaticLogout = null;
        _selfServiceAutomaticLogoutTimeoutTextBoxText = null;
        _selfServiceAutomaticLogoutWarningTextBoxText = null;
        // Error flags and the error message are reset so a reopened dialog starts without errors.
        _selfServiceTimeOutError = false;
        _selfServiceWarningError = false;
        _selfServiceSettingsErrorMessageTextBlockVisibility = false;
        // Reloads the learning plans, so unsaved checkbox changes on them are dropped.
        Init();

        // Last, asks the child window service to close its window.
        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
    }
}
