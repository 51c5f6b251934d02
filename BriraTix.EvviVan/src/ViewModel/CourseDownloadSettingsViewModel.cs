/*
 * Backs a settings window for automatic course downloads: it reads a mode and a start and end time
 * from configuration, and it supplies localized labels, an AM/PM list and the pieces of each time
 * to the view through change-notifying properties. Most getters fill their backing field on first
 * read: config values from IQuatetroConfig, and labels from an IMessages instance resolved from
 * the container in the constructor. The hour, minute and AM/PM properties all derive from the
 * start and end time properties, which supply a default when config is empty or unparseable. The
 * time-range panel's visibility follows the mode whenever the raw mode is loaded or set. The save
 * and close commands are resolved from the container on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.EvviVan.ViewModel
{
    /// <summary>
    /// Binds the download-schedule settings for a view; the container provider passed in must be
    /// able to resolve IMessages and both command interfaces.
    /// </summary>
    public class CourseDownloadSettingsViewModel : ObservableObject
    , ICourseDownloadSettingsViewModel
    {
        readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Source of the stored settings, read by XPath-style keys under //settings.
        /// </summary>
        readonly IQuatetroConfig _sisConfig;
        readonly ICustomLogger _customLogger;
        /// <summary>
        /// Localized text lookup, resolved in the constructor and used for every label and
        /// translated value.
        /// </summary>
        readonly IMessages _msgFile;
        /// <summary>
        /// Mode keys held in config and in the raw selection; Translate turns each into display
        /// text.
        /// </summary>
        const string ANYTIME = "anytime";
        const string RANGE = "range";
        const string NEVER = "never";

        // default start and end times if the config is not set
        const string DEFAULT_START_TIME = "2:00 AM";
        const string DEFAULT_END_TIME = "4:00 AM";

        // trimmed from the start of hours and times
        const Char LEADING_ZERO = '0';

        /// <summary>
        /// Cached on first access by the command properties below, so each is resolved from the
        /// container once.
        /// </summary>
        ICourseDownloadSettingsSaveCommand _courseDownloadSettingsSaveCommand;
        ICourseDownloadSettingsCloseCommand _courseDownloadSettingsCloseCommand;

        /// <summary>
        /// Lazily built key-to-label map; null until RawSettingsTypeValues is first read.
        /// </summary>
        IDictionary<string, string> _rawSettingsTypeValues;
        Visibility _timeRangesVisible, _errorMessageVisible;
        /// <summary>
        /// _savedComboValues lists the only mode values accepted from config; anything else is
        /// replaced by anytime on load.
        /// </summary>
        List<string> _amPmValues, _savedComboValues;
        string _selectedTimeRange, _windowTitle, _windowDescription, _automaticCourseUpdates,
        _rawSelectedAutomaticCourseUpdates, _selectedAutomaticUpdatesStartTime,
        _selectedAutomaticUpdatesEndTime, _startHour, _startMinute, _startCombo, _endHour,
        _endMinute, _endCombo, _message;

        public CourseDownloadSettingsViewModel(IContainerProvider containerProvider, IQuatetroConfig quatetroConfig,
          ICustomLogger customLogger)
       {
            _containerProvider = containerProvider;
            _customLogger = customLogger;
            _sisConfig = quatetroConfig;
            _msgFile = _containerProvider.Resolve<IMessages>();
            // Only these two keys pass the check in RawSelectedAutomaticCourseUpdates.
            _savedComboValues = new List<string> { ANYTIME, NEVER };
        }

        public string Message
        {
            // Reading an empty or null message resets the visibility field to Collapsed directly,
            // without raising ErrorMessageVisible.
            get
            {
                if (string.IsNullOrEmpty(_message))
                {
                    _errorMessageVisible = Visibility.Collapsed;
                }
                return _message;
            }
            set
            {
                _message = value;
                // The setter makes the error area visible for any value, empty included.
                ErrorMessageVisible = Visibility.Visible;
                RaisePropertyChanged("Message");
            }
        }

        public string WindowTitle
        {
            get
            {
                // An empty lookup result is not cached, so the message is fetched again on the
                // next read.
                if (string.IsNullOrEmpty(_windowTitle))
                {
                    _windowTitle = _msgFile.getMessage("CourseDownloadSettings");
                }
                return _windowTitle;
            }
        }

        public string AutomaticCourseUpdates
        {
            get
            {
                if (string.IsNullOrEmpty(_automaticCourseUpdates))
                {
                    _automaticCourseUpdates = _msgFile.getMessage("AutomaticCourseUpdates");
                }
                return _automaticCourseUpdates;
            }
        }

        public string WindowDescription
        {
            get
            {
                if (string.IsNullOrEmpty(_windowDescription))
                {
                    _windowDescription = _msgFile.getMessage("AutomaticallyUpdateCourses");
                }
                return _windowDescription;
            }
        }

        public IDictionary<string, string> RawSettingsTypeValues
        {
            get
            {
                if (_rawSettingsTypeValues == null)
                {
                    // Keys are the raw config values; values are the localized captions shown for
                    // them.
                    _rawSettingsTypeValues = new Dictionary<string, string>
                    {
            { ANYTIME, _msgFile.getMessage("AllowAnyTime") },
            { NEVER, _msgFile.getMessage("DontAllow") }
          };
                }
                return _rawSettingsTypeValues;
            }
        }

        public List<string> AmPmValues
        {
            get
            {
                if (_amPmValues == null)
                {
                    _amPmValues = new List<string> { "AM", "PM" };
                }
                return _amPmValues;
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string EndCombo
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_endCombo))
                {
                    try
                    {
                        // DateTime.Parse uses the current culture; a parse failure is logged, the
                        // field stays null, and the parse is retried on the next read.
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesEndTime);
                        // The "tt" format with the invariant culture gives "AM" or "PM", matching
                        // AmPmValues; for the default "4:00 AM" this is "AM".
                        _endCombo = dt.ToString("tt", CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _endCombo;
            }
            set
            {
                _endCombo = value;
                RaisePropertyChanged("EndCombo");
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string StartCombo
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_startCombo))
                {
                    try
                    {
                        // Same parse-and-retry pattern as EndCombo, but from the start time; the
                        // default "2:00 AM" yields "AM".
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesStartTime);
                        _startCombo = dt.ToString("tt", CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _startCombo;
            }
            set
            {
                _startCombo = value;
                RaisePropertyChanged("StartCombo");
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string StartMinute
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_startMinute))
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesStartTime);
                        // "mm" gives a two-digit minute, so "2:05 AM" becomes "05" and the default
                        // becomes "00".
                        _startMinute = dt.ToString("mm");
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _startMinute;
            }
            set
            {
                _startMinute = value;
                RaisePropertyChanged("StartMinute");
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string StartHour
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_startHour))
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesStartTime);
                        // "hh" gives a two-digit 12-hour value and the leading zero is trimmed:
                        // "02" becomes "2", while "12" and "10" are unchanged because only leading
                        // zeros go.
                        _startHour = dt.ToString("hh").TrimStart(LEADING_ZERO);
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _startHour;
            }
            set
            {
                _startHour = value;
                RaisePropertyChanged("StartHour");
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string EndMinute
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_endMinute))
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesEndTime);
                        // Two-digit minute of the end time; the default "4:00 AM" yields "00".
                        _endMinute = dt.ToString("mm");
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _endMinute;
            }
            set
            {
                _endMinute = value;
                RaisePropertyChanged("EndMinute");
            }
        }

        /// <summary>
        /// Fetches from current config if not already fetched
        /// </summary>
        public string EndHour
        {
            get
            {
                // will come back empty the first time through
                if (string.IsNullOrEmpty(_endHour))
                {
                    try
                    {
                        DateTime dt = DateTime.Parse(SelectedAutomaticUpdatesEndTime);
                        // End hour in 12-hour form without a leading zero; the default gives "4".
                        _endHour = dt.ToString("hh").TrimStart(LEADING_ZERO);
                    }
                    catch (Exception ex)
                    {
                        _customLogger.LogException(ex);
                    }
                }
                return _endHour;
            }
            set
            {
                _endHour = value;
                RaisePropertyChanged("EndHour");
            }
        }

        public Visibility ErrorMessageVisible
        {
            get => _errorMessageVisible;
            set
            {
                // The notification below is raised even when the value did not change.
                if (_errorMessageVisible != value)
                {
                    _errorMessageVisible = value;
                }
                RaisePropertyChanged("ErrorMessageVisible");
            }
        }

        public Visibility TimeRangesVisible
        {
            get => _timeRangesVisible;
            set
            {
                if (_timeRangesVisible != value)
                {
                    _timeRangesVisible = value;
                }
                RaisePropertyChanged("TimeRangesVisible");
            }
        }

        /// <summary>
        /// Value translated from currently selected value.
        /// </summary>
        public string SelectedAutomaticCourseUpdates
        {
            // Shows the localized caption for the stored key; an unknown key translates to an
            // empty string.
            get => Translate(RawSelectedAutomaticCourseUpdates);
            set
            {
                // The stored value is whatever the view passes in, so the binding is expected to
                // supply a raw key rather than a caption.
                RawSelectedAutomaticCourseUpdates = value;
                RaisePropertyChanged("SelectedAutomaticCourseUpdates");
            }
        }

        /// <summary>
        /// Value that will be saved in the config; translated to SelectedAutomaticCourseUpdates
        /// </summary>
        public string RawSelectedAutomaticCourseUpdates
        {
            get
            {
                // only fetch from config file the first time through
                if (_rawSelectedAutomaticCourseUpdates != null)
                {
                    return _rawSelectedAutomaticCourseUpdates;
                }
                // Loaded once: the null check above returns the cached value afterwards, even if
                // config changes.
                _rawSelectedAutomaticCourseUpdates = _sisConfig.getConfigValue("//settings//automatic_course_downloads");

                // if a proper value doesn't exist in the config file then default to 'anytime'
                if (string.IsNullOrEmpty(_rawSelectedAutomaticCourseUpdates) || !_savedComboValues.Contains(_rawSelectedAutomaticCourseUpdates))
                {
                    _rawSelectedAutomaticCourseUpdates = ANYTIME;
                }
                // time ranges are only shown for 'range'
                TimeRangesVisible = _rawSelectedAutomaticCourseUpdates.Equals(RANGE) ?
                  Visibility.Visible : Visibility.Collapsed;
                return _rawSelectedAutomaticCourseUpdates;
            }
            set
            {
                // time ranges are only shown for 'range'
                TimeRangesVisible = value.Equals(RANGE) ? Visibility.Visible : Visibility.Collapsed;
                _rawSelectedAutomaticCourseUpdates = value;
                // Raises the translated property's name so the displayed caption refreshes.
                RaisePropertyChanged("SelectedAutomaticCourseUpdates");
            }
        }

        public string SelectedAutomaticUpdatesStartTime
        {
            get
            {
                if (_selectedAutomaticUpdatesStartTime != null)
                {
                    return _selectedAutomaticUpdatesStartTime;
                }

                _selectedAutomaticUpdatesStartTime = _sisConfig.getConfigValue("//settings//automatic_course_downloads_start_time");

                // TryParse with a discard only checks that the text is a valid time; the parsed
                // value is not kept.
                if (string.IsNullOrEmpty(_selectedAutomaticUpdatesStartTime) || !DateTime.TryParse(_selectedAutomaticUpdatesStartTime, out _))
                {
                    // default values
                    _selectedAutomaticUpdatesStartTime = DEFAULT_START_TIME;
                }
                // Only the returned copy is trimmed; the field keeps the text as read or
                // defaulted, so "02:00 AM" from config is returned as "2:00 AM" here.
                return _selectedAutomaticUpdatesStartTime.TrimStart(LEADING_ZERO);
            }
            set
            {
                // Setting the time does not clear the cached hour, minute, AM/PM or range fields
                // derived from it.
                _selectedAutomaticUpdatesStartTime = value;
                RaisePropertyChanged("SelectedAutomaticUpdatesStartTime");
            }
        }

        public string SelectedAutomaticUpdatesEndTime
        {
            get
            {
                if (_selectedAutomaticUpdatesEndTime != null)
                {
                    return _selectedAutomaticUpdatesEndTime;
                }

                _selectedAutomaticUpdatesEndTime = _sisConfig.getConfigValue("//settings//automatic_course_downloads_end_time");

                // Falls back to DEFAULT_END_TIME when the config value is missing or not a
                // parseable time.
                if (string.IsNullOrEmpty(_selectedAutomaticUpdatesEndTime) || !DateTime.TryParse(_selectedAutomaticUpdatesEndTime, out _))
                {
                    // default values
                    _selectedAutomaticUpdatesEndTime = DEFAULT_END_TIME;
                }
                // Leading zero removed on the first read only, as with the start time.
                return _selectedAutomaticUpdatesEndTime.TrimStart(LEADING_ZERO);
            }
            set
            {
                _selectedAutomaticUpdatesEndTime = value;
                RaisePropertyChanged("SelectedAutomaticUpdatesEndTime");
            }
        }

        public string SelectedTimeRange
        {
            get
            {
                if (string.IsNullOrEmpty(_selectedTimeRange))
                {
                    // Built once from the start and end times; with the defaults this is "2:00 AM
                    // - 4:00 AM". Later time changes do not update it unless it is set.
                    _selectedTimeRange = SelectedAutomaticUpdatesStartTime + " - " + SelectedAutomaticUpdatesEndTime;
                }
                return _selectedTimeRange;
            }
            set
            {
                _selectedTimeRange = value;
                RaisePropertyChanged("SelectedTimeRange");
            }
        }

        /// <summary>
        /// Maps a raw mode key to display text: anytime and never go through the message file,
        /// range returns the composed time span, and any other input, null included, returns an
        /// empty string.
        /// </summary>
        private string Translate(string str)
        {
            string msg = string.Empty;
            switch (str)
            {
                case ANYTIME: msg = _msgFile.getMessage("AnyTime"); break;
                case NEVER: msg = _msgFile.getMessage("OFF"); break;
                case RANGE: return SelectedTimeRange; // value is what it is
            }
            return msg;
        }

        /// <summary>
        /// Lazily resolves the save command and keeps it for later reads.
        /// </summary>
        public ICommand CourseDownloadSettingsSaveCommand => _courseDownloadSettingsSaveCommand ?? (_courseDownloadSettingsSaveCommand = _containerProvider.Resolve<ICourseDownloadSettingsSaveCommand>());

        public ICommand CourseDownloadSettingsCloseCommand => _courseDownloadSettingsCloseCommand ?? (_courseDownloadSettingsCloseCommand = _containerProvider.Resolve<ICourseDownloadSettingsCloseCommand>());
    }
}
