/*
 * Serves as the data source for the display settings admin view. It loads localized label text,
 * offers option lists for language, resolution, monitor and unanswered display, and exposes the
 * current selection for each. Each selection is read from the configuration on first get and then
 * held in memory; the setters only raise change notifications and never write the configuration.
 * Option lists are rebuilt on every read, and the monitor list reflects the screens attached at
 * that moment. Close, save and control panel actions arrive as injected command objects that this
 * class only exposes.
 */
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using BriraTix.Display.Model;
using Prism.Ioc;
using System.Windows.Input;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System;
using System.Linq;

namespace BriraTix.Display.ViewModel
{
    internal class DisplayAdminUpdateViewModel : ObservableObject, IDisplayAdminUpdateViewModel
    {
        private readonly IMessages _msgFile;
        private readonly IQuatetroConfig _quatetroConfig;

        public IContainerProvider ContainerProvider { get; }
        /// <summary>
        /// Label and info texts have private setters that raise no notification, so a bound view
        /// sees new values only through the refresh in GetLabels.
        /// </summary>
        public string DisplayTitle { get; private set; }
        public string DisplaySubTitle { get; private set; }
        public string DisplaybtnShowAll { get; private set; }
        public string Displaybtnsubmit { get; private set; }
        public string Displaybtncancel { get; private set; }
        public string DisplaylblLanguage { get; private set; }
        public string DisplaylblResolution { get; private set; }
        public string DisplaylblShowOn { get; private set; }
        public string DisplaylblUnansweredDisplay { get; private set; }
        public string DisplaylblRemediation { get; private set; }
        public string DisplaylblPauseScreen { get; private set; }

        public string DisplayAdminLanguageInfo { get; private set; }
        public string DisplayAdminResolutionInfo { get; private set; }
        public string DisplayAdminShowonInfo { get; private set; }
        public string DisplayAdminUnaswerDisplayOptionsInfo { get; private set; }
        public string DisplayAdminRemediationinfo { get; private set; }
        public string DisplayAdminPauseScreenInfo { get; private set; }
        public string DisplayChangeseffected { get; private set; }
        public string CourseDownloadsStoppedMessage { get; private set; }
        public string QuestionMessage { get; private set; }

        public string RestartMessage { get; private set; }
        public string DisplayAdminCmbShowonPrimaryMonitor { get; private set; }


        private readonly ILocalizationService _localizationService;

        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// All dependencies come from the container, and the three commands are stored as given.
        /// Labels are loaded once here without a refresh, because no view is bound yet.
        /// </summary>
        public DisplayAdminUpdateViewModel(IContainerProvider containerProvider, IMessages messages, IQuatetroConfig quatetroConfig,
            ILocalizationService localizationService, IDisplayAdminUpdateCloseCommand displayAdminUpdateCloseCommand,
            IDisplayAdminUpdateSaveCommand displayAdminUpdateSaveCommand,
            IDisplayAdminUpdateViewControlPanelCommand displayAdminUpdateViewControlPanelCommand)
        {
            ContainerProvider = containerProvider;
            _msgFile = messages;
            _quatetroConfig = quatetroConfig;
            _localizationService = localizationService;
            DisplayAdminUpdateCloseCommand = displayAdminUpdateCloseCommand;
            DisplayAdminUpdateSaveCommand = displayAdminUpdateSaveCommand;
            DisplayAdminUpdateViewControlPanelCommand = displayAdminUpdateViewControlPanelCommand;
            GetLabels();
        }

        /// <summary>
        /// Each property is filled from a localization key. When refreshView is true, a
        /// PropertyChanged event with an empty name tells WPF to re-read every binding on this
        /// object. That is how label changes reach the view after construction, for example after a
        /// language switch.
        /// </summary>
        protected override void GetLabels(bool refreshView = false)
        {
            DisplayTitle = _localizationService.GetLocalizedString("DisplaySettings");
            DisplaySubTitle = _localizationService.GetLocalizedString("AdjustSettingsForDisplayOptions");
            DisplaybtnShowAll = _localizationService.GetLocalizedString("ShowAll");
            Displaybtnsubmit = _localizationService.GetLocalizedString("OK");
            Displaybtncancel = _localizationService.GetLocalizedString("Cancel");
            DisplaylblLanguage = _localizationService.GetLocalizedString("Language:");
            DisplaylblResolution = _localizationService.GetLocalizedString("Resolution:");
            DisplaylblShowOn = _localizationService.GetLocalizedString("ShowOnColon");
            DisplaylblUnansweredDisplay = _localizationService.GetLocalizedString("UnansweredDisplayColon");
            DisplaylblRemediation = _localizationService.GetLocalizedString("RemediationColon");
            DisplaylblPauseScreen = _localizationService.GetLocalizedString("PauseScreenColon");

            DisplayAdminLanguageInfo = _localizationService.GetLocalizedString("AdminLanguageInfo");
            DisplayAdminResolutionInfo = _localizationService.GetLocalizedString("AdminResolutionInfo");
            DisplayAdminShowonInfo = _localizationService.GetLocalizedString("AdminShowonInfo");
            DisplayAdminUnaswerDisplayOptionsInfo = _localizationService.GetLocalizedString("AdminUnaswerDisplayOptionsInfo");
            DisplayAdminRemediationinfo = _localizationService.GetLocalizedString("AdminRemediationInfo");
            DisplayAdminPauseScreenInfo = _localizationService.GetLocalizedString("AdminPauseScreenInfo");
            DisplayChangeseffected = _localizationService.GetLocalizedString("RestartAndApplyChangesMessage");
            CourseDownloadsStoppedMessage = _localizationService.GetLocalizedString("CourseDownloadsWillBeStoppedMessage");
            QuestionMessage = _localizationService.GetLocalizedString("Question");
            RestartMessage = _localizationService.GetLocalizedString("Restart");
            DisplayAdminCmbShowonPrimaryMonitor = _localizationService.GetLocalizedString("Display");
            if (refreshView)
            {
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(string.Empty));
            }
        }


        /// <summary>
        /// Recomputed from the localization service on every read, so the list is never cached
        /// here.
        /// </summary>
        public IDictionary<string, string> LanguageTypeValues => _localizationService.GetLanguages();
        ObservableCollection<KeyValuePair<string, string>> _displayShowOn;
        /// <summary>
        /// Replaced by a fresh list on each read of ResolutionTypeValues, so a view that re-reads
        /// the property gets a new instance.
        /// </summary>
        private List<IDisplayAdminResolutionValues> _displayResolutionTypeValues = new();
        private readonly DisplayAdminResolutionValues objDisplayResolutionTypeValues = new DisplayAdminResolutionValues();

        public List<IDisplayAdminResolutionValues> ResolutionTypeValues
        {
            get
            {
                _displayResolutionTypeValues = new();
                // The helper fills the new list from the messages source, which means every read
                // repeats the binding work.
                objDisplayResolutionTypeValues.BindDisplayResolutionValues(_msgFile, _displayResolutionTypeValues);
                return _displayResolutionTypeValues;
            }
        }

        /// <summary>
        /// Unlike the resolution list, this one is created once and the same instance is handed to
        /// the binder and returned on every read.
        /// </summary>
        private readonly List<IDisplayUnansweredValues> _displayUnansweredValues = new ();
        private readonly DisplayUnansweredValues objUnansweredValues = new DisplayUnansweredValues();

        public List<IDisplayUnansweredValues> UnansweredValues
        {
            get
            {
                objUnansweredValues.BindUnansweredValues(_msgFile, _displayUnansweredValues);
                return _displayUnansweredValues;
            }
        }
        /// <summary>
        /// The key is the text shown in the combo box and the value is the cleaned device name;
        /// SelectedShowOnValue compares against the value.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ShowOnValues
        {
            get
            {
                _displayShowOn = new ();
                // Screen.AllScreens is queried on each read, so monitors plugged in or removed
                // since the last read are reflected.
                foreach (Screen screen in Screen.AllScreens)
                {
                    var devicename = RemoveSpecialCharacters(RemoveSpecialCharacters(screen.DeviceName));
                    // Only the last character of the cleaned name is appended. For example,
                    // "\\.\DISPLAY2" is cleaned to "DISPLAY2" and gives the localized "Display"
                    // text followed by " 2". An empty cleaned name would make Substring throw.
                    var monitortype = DisplayAdminCmbShowonPrimaryMonitor + " " + devicename.Substring(devicename.Length - 1);
                    _displayShowOn.Add(new KeyValuePair<string, string>(monitortype, devicename));
                }
                return _displayShowOn;
            }
        }
        /// <summary>
        /// Keeps only ASCII letters, digits and underscores and drops everything else, including
        /// backslashes, dots, spaces and non-ASCII letters. Empty input returns an empty string.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        private string _selectedLanguage;
        public string SelectedLanguage
        {
            // If the config lookup returns null, the field stays null, so the lookup repeats on
            // the next read until a value exists or the setter assigns one.
            get => _selectedLanguage ??= _quatetroConfig.getConfigValue("//startup//locale");
            set
            {
                _selectedLanguage = value;
                RaisePropertyChanged("SelectedLanguage");
            }
        }
        private string _selectedResolutionValue;
        public string SelectedResolutionValue
        {
            // Loaded from the training module's display resolution key on first read. Assigning a
            // value only changes this in-memory copy.
            get => _selectedResolutionValue ??= _quatetroConfig.getConfigValue("//training_module//display_resolution");
            set
            {
                _selectedResolutionValue = value;
                RaisePropertyChanged("SelectedResolutionValue");
            }
        }

        private string _selectedShowOnValue;
        public string SelectedShowOnValue
        {
            get
            {
                // The configured device name is loaded once and then kept in the field.
                _selectedShowOnValue = _selectedShowOnValue ??= _quatetroConfig.getConfigValue("//training_module//display_show_on");
                // On every read the stored name is checked against the current monitors. If that
                // monitor is gone, the first monitor's device name replaces it, and with no
                // screens at all FirstOrDefault yields a default pair whose Value is null.
                // ShowOnValues is rebuilt up to twice during this check.
                _selectedShowOnValue = ShowOnValues.Count(p => p.Value == _selectedShowOnValue) > 0 ? _selectedShowOnValue : ShowOnValues.FirstOrDefault().Value;
                return _selectedShowOnValue;
            }
            set
            {
                _selectedShowOnValue = value;
                RaisePropertyChanged("SelectedShowOnValue");
            }
        }
        private string _selectedUnansweredValue;
        public string SelectedUnansweredValue
        {
            // Loaded from the bottom bar show key on first read and held afterwards.
            get => _selectedUnansweredValue ??= _quatetroConfig.getConfigValue("//training_module//bottombar_show");
                
            set
            {
                _selectedUnansweredValue = value;
                RaisePropertyChanged("SelectedUnansweredValue");
            }
        }
        public ICommand DisplayAdminUpdateCloseCommand { get; }
        public ICommand DisplayAdminUpdateSaveCommand { get; }
        public ICommand DisplayAdminUpdateViewControlPanelCommand { get; }
    }
}
