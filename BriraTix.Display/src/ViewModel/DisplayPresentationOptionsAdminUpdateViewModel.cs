/*
 * Backs the presentation options admin view. The constructor resolves the configuration from the
 * container, derives the game and feedback lock states and the default game show flag, and fills
 * the remediation choices once. Checkbox and remediation selections are loaded from the
 * configuration lazily when first read and then kept in memory. The save command reads every
 * value, which forces any unread ones to load, writes them back as "yes"/"no" strings, and then
 * runs the resolved close command. Errors during saving are logged instead of propagated, so
 * closing still happens.
 */
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using BriraTix.Display.Model;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BriraTix.Display.ViewModel
{
    public class DisplayPresentationOptionsAdminUpdateViewModel : ObservableObject, IDisplayPresentationOptionsAdminUpdateViewModel
    {
        /// <summary>
        /// Resolved from the container on first access of ClickCheckBoxFromOtherControlCommand and
        /// reused afterwards.
        /// </summary>
        private IClickCheckBoxFromOtherControlCommand _clickCheckBoxFromOtherControlCommand;
        /// <summary>
        /// Filled once by the constructor through BindRemediationValues; later reads return the
        /// same list.
        /// </summary>
        public List<IDisplayRemediationValues> RemediationValues { get; } = new List<IDisplayRemediationValues>();
        private IDisplayPresentationOptionsCloseCommand _displayPresentationOptionsCloseCommand;
        private IDisplayPresentationOptionsControlPanelViewCommand _displayPresentationOptionsControlPanelViewCommand;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IContainerProvider _containerProvider;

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
        /// True means locked. The constructor sets it from config, GameLockCommand toggles it, and
        /// SaveData writes it back.
        /// </summary>
        private bool _gamelocked;
        public bool GameLocked
        {
            get { return _gamelocked; }
            set
            {
                _gamelocked = value;
                RaisePropertyChanged("GameLocked");
            }
        }

        private bool _feedbacklocked;
        public bool FeedbackLocked
        {
            get { return _feedbacklocked; }
            set
            {
                _feedbacklocked = value;
                RaisePropertyChanged("FeedbackLocked");
            }
        }

        /// <summary>
        /// Derived from the show_games key. Anything other than a case-insensitive "NO", including
        /// a missing key, leaves it on.
        /// </summary>
        private bool _isDefaultGameShowOn;
        public bool IsDefaultGameShowOn
        {
            get => _isDefaultGameShowOn;
            set
            {
                _isDefaultGameShowOn = value;
                RaisePropertyChanged("IsDefaultGameShowOn");
            }
        }

        private readonly DisplayRemediationValues _objRemediationValues = new DisplayRemediationValues();

        private string _selectedRemediationValue;
        public string SelectedRemediationValue
        {
            // A null config result leaves the field null, so the key is queried again on the next
            // read. SaveData writes whatever this returns, null included.
            get => _selectedRemediationValue ??= _quatetroConfig.getConfigValue("//training_module//number_of_feedbacks");
            set
            {
                _selectedRemediationValue = value;
                RaisePropertyChanged("SelectedRemediationValue");
            }
        }

        /// <summary>
        /// Backs IsRemediationPreventionChecked. It stays null until the first get or set, and
        /// after that the config is no longer consulted for its value.
        /// </summary>
        private bool? _isRemediationPreventionChecked;
        public bool IsPauseScreenChecked
        {
            get
            {
                // The config is queried on every get, even after the value is loaded. Only an
                // exact, case-sensitive "yes" counts as on. A missing key returns null, which
                // counts as off.
                if ("yes".Equals(_quatetroConfig.getConfigValue("//training_module//module_pause")) && !_isPauseScreenChecked.HasValue)
                {
                    _isPauseScreenChecked = true;
                }
                else if (!_isPauseScreenChecked.HasValue)
                {
                    _isPauseScreenChecked = false;
                }

                // The field always has a value here, so the conversion just unwraps it.
                return Convert.ToBoolean(_isPauseScreenChecked);
            }
            set
            {
                _isPauseScreenChecked = value;
                RaisePropertyChanged("IsPauseScreenChecked");
            }
        }

        /// <summary>
        /// Backs IsPauseScreenChecked. Null means it has not been loaded from config or set yet.
        /// </summary>
        private bool? _isPauseScreenChecked;
        public bool IsFacilitatorViewChecked
        {
            get
            {
                // Follows the same load-once pattern as the pause screen flag: the config is read
                // each time, but its answer matters only while the field is null, and any value
                // given through the setter wins afterwards.
                if ("yes".Equals(_quatetroConfig.getConfigValue("//training_module//facilitator_view")) && !_isFacilitatorViewChecked.HasValue)
                {
                    _isFacilitatorViewChecked = true;
                }
                else if (!_isFacilitatorViewChecked.HasValue)
                {
                    _isFacilitatorViewChecked = false;
                }

                return Convert.ToBoolean(_isFacilitatorViewChecked);
            }
            set
            {
                _isFacilitatorViewChecked = value;
                RaisePropertyChanged("IsFacilitatorViewChecked");
            }
        }

        /// <summary>
        /// Backs IsFacilitatorViewChecked, with the same null-until-loaded rule.
        /// </summary>
        private bool? _isFacilitatorViewChecked;
        public bool IsRemediationPreventionChecked
        {
            get
            {
                // A value of "yes" under remediation_prevention turns the box on only if nothing
                // has been loaded or set yet.
                if ("yes".Equals(_quatetroConfig.getConfigValue("//training_module//remediation_prevention")) && !_isRemediationPreventionChecked.HasValue)
                {
                    _isRemediationPreventionChecked = true;
                }
                else if (!_isRemediationPreventionChecked.HasValue)
                {
                    _isRemediationPreventionChecked = false;
                }

                return Convert.ToBoolean(_isRemediationPreventionChecked);
            }
            set
            {
                _isRemediationPreventionChecked = value;
                RaisePropertyChanged("IsRemediationPreventionChecked");
            }
        }

        private bool? _isCaptionsChecked;
        public bool IsCaptionsChecked
        {
            get
            {
                // Unlike the other three flags, the config is queried only while the field is
                // still null, so once loaded, later reads do no lookup.
                if (!_isCaptionsChecked.HasValue)
                {
                    _isCaptionsChecked = "yes".Equals(_quatetroConfig.getConfigValue("//training_module//captions"));
                }

                return Convert.ToBoolean(_isCaptionsChecked);
            }
            set
            {
                _isCaptionsChecked = value;
                RaisePropertyChanged("IsCaptionsChecked");
            }
        }

        /// <summary>
        /// Resolves the configuration itself instead of taking it as a parameter, so the container
        /// must already hold an IQuatetroConfig registration.
        /// </summary>
        public DisplayPresentationOptionsAdminUpdateViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();

            var gameLock = _quatetroConfig.getConfigValue("//locks//gameshow");
            // The comparison ignores case, so "no", "No" or "NO" unlock. A null value, "yes" or
            // any other text leaves the lock on.
            if (gameLock != null && gameLock.Equals("NO", StringComparison.InvariantCultureIgnoreCase))
            {
                GameLocked = false;
            }
            else
            {
                GameLocked = true; //If no value defined, the default is Locked (safety default)
            }

            var feedbackLock = _quatetroConfig.getConfigValue("//locks//feedback");
            // Same rule as the game lock: only a case-insensitive "NO" unlocks feedback.
            if (feedbackLock != null && feedbackLock.Equals("NO", StringComparison.InvariantCultureIgnoreCase))
            {
                FeedbackLocked = false;
            }
            else
            {
                FeedbackLocked = true;
            }

            var getGameShowDefaultStatus = _quatetroConfig.getConfigValue("//training_module//show_games");
            if (getGameShowDefaultStatus != null && getGameShowDefaultStatus.Equals("NO", StringComparison.InvariantCultureIgnoreCase))
            {
                IsDefaultGameShowOn = false;
            }
            else
            {
                IsDefaultGameShowOn = true;
            }

            // The helper takes the container and fills RemediationValues in place, once, when the
            // object is built.
            _objRemediationValues.BindRemediationValues(_containerProvider, RemediationValues);
        }

        /// <summary>
        /// SaveData catches and logs its own exceptions, so Close runs even when saving fails
        /// partway.
        /// </summary>
        private void SaveAndClose()
        {
            SaveData();
            Close();
        }

        private void Close()
        {
            // Resolved fresh from the container on each close, separate from the cached instance
            // exposed by DisplayPresentationOptionsCloseCommand.
            ICommand closeCommand = _containerProvider.Resolve<IDisplayPresentationOptionsCloseCommand>();
            closeCommand.Execute(null);
        }

        private void SetGameLock()
        {
            // Each execution flips the lock. The new state reaches the config only when SaveData
            // runs.
            GameLocked = !GameLocked;
        }

        private void SetFeedbackLock()
        {
            FeedbackLocked = !FeedbackLocked;
        }

        private void SaveData()
        {
            try
            {
                IMessages msgFile = _containerProvider.Resolve<IMessages>();
                // Written as lowercase "yes"/"no". The constructor treats "no" as off under its
                // case-insensitive check, so the flag survives a save and reload.
                _quatetroConfig.UpdateConfigValue("//training_module//show_games", IsDefaultGameShowOn ? "yes" : "no");
                _quatetroConfig.UpdateConfigValue("//training_module//number_of_feedbacks", SelectedRemediationValue);

                // Reading these properties loads any value not yet shown from config, so untouched
                // settings are written back unchanged.
                var modulePauseStatus = IsPauseScreenChecked ? "yes" : "no";
                var facilatorViewStatus = IsFacilitatorViewChecked ? "yes" : "no";
                var presentationRemediationPrevention = IsRemediationPreventionChecked ? "yes" : "no";
                var captionsStatus = IsCaptionsChecked ? "yes" : "no";

                _quatetroConfig.UpdateConfigValue("//training_module//module_pause", modulePauseStatus);
                _quatetroConfig.UpdateConfigValue("//training_module//facilitator_view", facilatorViewStatus);
                _quatetroConfig.UpdateConfigValue("//training_module//remediation_prevention", presentationRemediationPrevention);
                _quatetroConfig.UpdateConfigValue("//training_module//captions", captionsStatus);

                var gameLockString = GameLocked ? "yes" : "no";
                // GameLocked is written as "yes"/"no". A saved "no" is read back by the
                // constructor as unlocked, and "yes" as locked.
                _quatetroConfig.UpdateConfigValue("//locks//gameshow", gameLockString);

                var feedbackLockString = FeedbackLocked ? "yes" : "no";
                _quatetroConfig.UpdateConfigValue("//locks//feedback", feedbackLockString);
            }
            catch (Exception ex)
            {
                // If any update throws, the keys written before it keep their new values and the
                // remaining updates are skipped. The exception is only logged.
                var logger = _containerProvider.Resolve<ICustomLogger>();
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Lazily resolved from the container and cached in the field on first access.
        /// </summary>
        public ICommand ClickCheckBoxFromOtherControlCommand => _clickCheckBoxFromOtherControlCommand
            ?? (_clickCheckBoxFromOtherControlCommand = _containerProvider.Resolve<IClickCheckBoxFromOtherControlCommand>());

        /// <summary>
        /// A new DelegateCommand is created on every read of this property. Executing it saves and
        /// then closes.
        /// </summary>
        public ICommand DisplayPresentationOptionsSaveCommand => new DelegateCommand(SaveAndClose);

        public ICommand DisplayPresentationOptionsCloseCommand => _displayPresentationOptionsCloseCommand
            ?? (_displayPresentationOptionsCloseCommand = _containerProvider.Resolve<IDisplayPresentationOptionsCloseCommand>());

        public ICommand DisplayPresentationOptionsControlPanelViewCommand => _displayPresentationOptionsControlPanelViewCommand
            ?? (_displayPresentationOptionsControlPanelViewCommand = _containerProvider.Resolve<IDisplayPresentationOptionsControlPanelViewCommand>());

        /// <summary>
        /// Both lock commands are rebuilt on each read and only toggle the in-memory lock state.
        /// </summary>
        public ICommand GameLockCommand => new DelegateCommand(SetGameLock);
        public ICommand RemediationLockCommand => new DelegateCommand(SetFeedbackLock);
    }
}
