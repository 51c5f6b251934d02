using BriraTix.EvviVan.Model;
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using BriraTix.Core.Infrastructure;
using BriraTix.LMS.Model;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;


namespace BriraTix.EvviVan.ViewModel
{
    /// <summary>
    /// Class EvviVanViewModel
    /// Implements the <see cref="ObservableObject" />
    /// Implements the <see cref="IEvviVanViewModel" />
    /// </summary>
    /// <seealso cref="ObservableObject" />
    /// <seealso cref="IEvviVanViewModel" />
    public class EvviVanViewModel : ObservableObject, IEvviVanViewModel
    {
        /// <summary>
        /// The container provider
        /// </summary>
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// The message file
        /// </summary>

        private readonly IMessages _msgFile;

        /// <summary>
        /// The quatetro configuration
        /// </summary>
        private readonly IQuatetroConfig _sisConfig;

        /// <summary>
        /// The alchemy setting data save command
        /// </summary>
        private IAlchemySettingDataSaveCommand _alchemySettingDataSaveCommand;

        /// <summary>
        /// The evvivan closecommand
        /// </summary>
        private IEvviVanClosecommand _evviVanClosecommand;

        /// <summary>
        /// The evvivan control panel view command
        /// </summary>
        private IEvviVanControlPanelViewCommand _evviVanControlPanelViewCommand;

        /// <summary>
        /// The evvivan change or hide settings command
        /// </summary>
        private IEvviVanChangeOrHideSettingsCommand _evviVanChangeOrHideSettingsCommand;

        /// <summary>
        /// The displaying text block under text box got focus command
        /// </summary>
        private ITextBoxGotFocusCommand _displayingTextBlockUnderTextBoxGotFocusCommand;

        /// <summary>
        /// The displaying text block under text box lost focus command
        /// </summary>
        private ITextBoxLostFocusCommand _displayingTextBlockUnderTextBoxLostFocusCommand;

        /// <summary>
        /// The lms advanced settings command
        /// </summary>
        public ICommand _LMSAdvancedSettingsCommand;

        /// <summary>
        /// The barcode advanced settings command
        /// </summary>
        public ICommand _BarcodeAdvancedSettingsCommand;

        /// <summary>
        /// The lms admin update proxy settings command
        /// </summary>
        public ICommand _lmsAdminUpdateProxySettingsCommand;

        /// <summary>
        /// The LMS admin work site
        /// </summary>
        private string _lmsAdminWorkSite;

        /// <summary>
        /// The LMS roaming work sites from config
        /// </summary>
        private string _romaingWorkSites;

        /// <summary>
        /// The evvivan BTN change settings
        /// </summary>
        private string _evviVanBtnChangeSettings;

        /// <summary>
        /// The evvivan download bandwidth
        /// </summary>
        private string _evviVanDownloadBandwidth;

        /// <summary>
        /// The evvivan server value
        /// </summary>
        private string _evviVanServerValue;

        /// <summary>
        /// The evvivan command download server port value
        /// </summary>
        private string _evviVanCmdDownloadServerPortValue;

        /// <summary>
        /// The evvivan download user value
        /// </summary>
        private string _evviVanDownloadUserValue;

        /// <summary>
        /// The evvivan download password value
        /// </summary>
        private string _alchmeySettingsDownloadPasswordValue;

        /// <summary>
        /// The evvivan confirm download password value
        /// </summary>
        private string _alchmeySettingsConfirmDownloadPasswordValue;

        /// <summary>
        /// The evvivan selected protocol value
        /// </summary>
        private string _evviVanSelectedProtocolValue;

        /// <summary>
        /// The evvivan selected upload protocol value
        /// </summary>
        private string _evviVanSelectedUploadProtocolValue;

        /// <summary>
        /// The evvivan upload command server value
        /// </summary>
        private string _evviVanUploadCmdServerValue;

        /// <summary>
        /// The evvivan upload command server port value
        /// </summary>
        private string _evviVanUploadCmdServerPortValue;

        /// <summary>
        /// The evvivan upload command user identifier value
        /// </summary>
        private string _evviVanUploadCmdUserIdValue;

        /// <summary>
        /// The evvivan upload command password value
        /// </summary>
        private string _evviVanUploadCmdPasswordValue;

        /// <summary>
        /// The evvivan upload command confirm password value
        /// </summary>
        private string _evviVanUploadCmdConfirmPasswordValue;

        /// <summary>
        /// The is band width enabled checked
        /// </summary>
        private bool? _isBandWidthEnabledChecked;

        /// <summary>
        /// The is automatic downloaded required
        /// </summary>
        private bool? _isAutomaticDownloadedRequired;

        /// <summary>
        /// The enable debug mode
        /// </summary>
        private bool? _enableDebugMode;

        /// <summary>
        /// The evvivan protocol values
        /// </summary>
        private readonly List<IEvviVanProtocolValues> _evviVanProtocolValues = [];

        /// <summary>
        /// The object evvivan protocol values
        /// </summary>
        private readonly EvviVanProtocolValues _objEvviVanProtocolValues = new();

        /// <summary>
        /// The evvivan upload protocol values
        /// </summary>
        private readonly List<IEvviVanProtocolValues> _evviVanUploadProtocolValues = [];

        /// <summary>
        /// The LMS work site values
        /// </summary>
        private readonly List<ILmsAdminWorkSiteValues> _lmsWorkSiteValues = [];
        /// <summary>
        /// The object LMS work site values
        /// </summary>
        private readonly LmsAdminWorkSiteValues objLmsWorkSiteValues = new();

        /// <summary>
        /// The is change alchemy setting visible
        /// </summary>
        private Visibility _isChangeAlchemySettingVisible = Visibility.Hidden;

        /// <summary>
        /// The changealchemysetting control height 
        /// </summary>
        private GridLength _changealchemysettingControlsHeight = new(0.0);

        /// <summary>
        /// Initializes a new instance of the <see cref="EvviVanViewModel" /> class.
        /// </summary>
        /// <param name="containerProvider">The container provider.</param>
        public EvviVanViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            // Only the message file and configuration are resolved up front. Every command below
            // is resolved from the container on first use.
            _msgFile = _containerProvider.Resolve<IMessages>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
        }

        #region  "Commands"
        /// <summary>
        /// Gets or sets the LMS admin work site.
        /// </summary>
        /// <value>The LMS admin work site.</value>
        public string LMSAdminWorkSite 
        {
            get
            {
                // The check against the roaming list runs on every read, even after a value is
                // cached, so any read can rewrite the configured location.
                string _current = _sisConfig.getConfigValue("//webservices//location").Trim();
                string _sites = LMSRomaingWorkSites;
                // Contains is a substring test on the comma-separated text, so a location that
                // appears inside a longer entry counts as listed. When the location is not listed,
                // the first entry is trimmed and written back as the location; for "a.example,
                // b.example" that is "a.example".
                if (! _sites.Contains(_current)) {
                    _current = _sites.Split(',')[0].Trim();
                    _sisConfig.UpdateConfigValue("//webservices//location", _current);
                }
                // The first read caches the resolved location, and later reads return the cached
                // or user-set value. The setter changes only this field, never configuration.
                return _lmsAdminWorkSite ?? (_lmsAdminWorkSite = _current); 
            }
            set { _lmsAdminWorkSite = value; RaisePropertyChanged(nameof(LMSAdminWorkSite)); }
        }

        /// <summary>
        /// Comma-separated worksite addresses; the worksite getter and WorkSiteValues both split or
        /// bind from this text.
        /// </summary>
        public string LMSRomaingWorkSites
        {
            get
            {
                // Each read makes sure the roaming_work_sites node exists, seeding it with the
                // current location as a one-entry list. This gives the worksite getter and list
                // the current location to fall back on.
                string _current = _sisConfig.getConfigValue("//webservices//location").Trim();
                if (string.IsNullOrEmpty(_sisConfig.GetConfigValueOfChildNodes("//webservices//roaming_work_sites")))
                {
                    _sisConfig.AddNewNode("//webservices", "roaming_work_sites", _current);
                }
                // The node test runs on every read, but the list text is read from configuration
                // once and then cached. The setter does not write configuration.
                return _romaingWorkSites ?? (_romaingWorkSites = _sisConfig.GetConfigValueOfChildNodes("//webservices//roaming_work_sites"));
            }
            set { _romaingWorkSites = value; RaisePropertyChanged(nameof(LMSRomaingWorkSites)); }
        }

        /// <summary>
        /// Gets the alchemy setting data save command.
        /// </summary>
        /// <value>The alchemy setting data save command.</value>
        public ICommand AlchemySettingDataSaveCommand
        {
            get
            {
                // The command is resolved from the container on first read, and that instance is
                // kept for the life of this view model. The other command properties follow the
                // same pattern.
                return _alchemySettingDataSaveCommand ?? (_alchemySettingDataSaveCommand = _containerProvider.Resolve<IAlchemySettingDataSaveCommand>());
            }
        }

        /// <summary>
        /// Gets the alchemy setting close command.
        /// </summary>
        /// <value>The alchemy setting close command.</value>
        public ICommand AlchemySettingCloseCommand
        {
            get
            {
                return _evviVanClosecommand ?? (_evviVanClosecommand = _containerProvider.Resolve<IEvviVanClosecommand>());
            }
        }

        /// <summary>
        /// Gets the alchemy setting control panel view command.
        /// </summary>
        /// <value>The alchemy setting control panel view command.</value>
        public ICommand AlchemySettingControlPanelViewCommand
        {
            get
            {
                return _evviVanControlPanelViewCommand ?? (_evviVanControlPanelViewCommand = _containerProvider.Resolve<IEvviVanControlPanelViewCommand>());
            }
        }

        /// <summary>
        /// Gets the evvivan change or hide settings command.
        /// </summary>
        /// <value>The evvivan change or hide settings command.</value>
        public ICommand EvviVanChangeOrHideSettingsCommand 
        {
            get
            {
                return _evviVanChangeOrHideSettingsCommand ?? (_evviVanChangeOrHideSettingsCommand = _containerProvider.Resolve<IEvviVanChangeOrHideSettingsCommand>());
            }
        }

        /// <summary>
        /// Gets or sets the evvivan BTN change settings.
        /// </summary>
        /// <value>The evvivan BTN change settings.</value>
        public string EvviVanBtnChangeSettings
        {
            get
            {
                // The caption is looked up once in the message file under "AdvancedEllipsis"; a
                // later set replaces it for this instance only.
                return _evviVanBtnChangeSettings ?? (_evviVanBtnChangeSettings = _msgFile.getMessage("AdvancedEllipsis"));
            }
            set { _evviVanBtnChangeSettings = value; RaisePropertyChanged(nameof(EvviVanBtnChangeSettings)); }
        }

        /// <summary>
        /// Gets the displaying text block under text box got focus command.
        /// </summary>
        /// <value>The displaying text block under text box got focus command.</value>
        public ICommand DisplayingTextBlockUnderTextBoxGotFocusCommand
        {
            get
            {
                return _displayingTextBlockUnderTextBoxGotFocusCommand ?? (_displayingTextBlockUnderTextBoxGotFocusCommand = _containerProvider.Resolve<ITextBoxGotFocusCommand>());
            }
        }

        /// <summary>
        /// Gets the displaying text block under text box lost focus command.
        /// </summary>
        /// <value>The displaying text block under text box lost focus command.</value>
        public ICommand DisplayingTextBlockUnderTextBoxLostFocusCommand
        {
            get
            {
                return _displayingTextBlockUnderTextBoxLostFocusCommand ?? (_displayingTextBlockUnderTextBoxLostFocusCommand = _containerProvider.Resolve<ITextBoxLostFocusCommand>());
            }
        }

        /// <summary>
        /// Gets the LMS advanced settings command.
        /// </summary>
        /// <value>The LMS advanced settings command.</value>
        public ICommand LMSAdvancedSettingsCommand
        {
            // canShowAdvanced always returns true, so the three advanced buttons are never
            // disabled and CanExecuteChanged never needs raising.
            get { return _LMSAdvancedSettingsCommand ?? (_LMSAdvancedSettingsCommand = new DelegateCommand<object>(ShowLMSSettings, canShowAdvanced)); }
        }

        /// <summary>
        /// Determines whether [can show advanced] [the specified argument].
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns><c>true</c> if [can show advanced] [the specified argument]; otherwise, <c>false</c>.</returns>
        public bool canShowAdvanced(object arg) { return true; }

        /// <summary>
        /// Shows the LMS settings.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void ShowLMSSettings(object parameter)
        {
            // The update-view command is resolved on every click rather than cached, and it runs
            // with a null parameter.
            _containerProvider.Resolve<ILmsAdminUpdateViewCommand>().Execute(null);
        }

        /// <summary>
        /// Gets the barcode advanced settings command.
        /// </summary>
        /// <value>The barcode advanced settings command.</value>
        public ICommand BarcodeAdvancedSettingsCommand
        {
            get { return _BarcodeAdvancedSettingsCommand ?? (_BarcodeAdvancedSettingsCommand = new DelegateCommand<object>(ShowBarcodeAdvancedSettings, canShowAdvanced)); }
        }

        /// <summary>
        /// Shows the barcode advanced settings.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void ShowBarcodeAdvancedSettings(object parameter)
        {
            // As with the LMS settings, the barcode command is resolved per click and given a null
            // parameter.
            _containerProvider.Resolve<IAdminSUUpdateBarcodeCommand>().Execute(null);
        }

        /// <summary>
        /// Gets the LMS admin update proxy settings command.
        /// </summary>
        /// <value>The LMS admin update proxy settings command.</value>
        public ICommand LMSAdminUpdateProxySettingsCommand
        {
            get { return _lmsAdminUpdateProxySettingsCommand ?? (_lmsAdminUpdateProxySettingsCommand = new DelegateCommand<object>(ShowProxy, canShowAdvanced)); }
        }

        /// <summary>
        /// Shows the proxy.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void ShowProxy(object parameter)
        {
            // The proxy view model is resolved here and passed in as the command parameter, so the
            // command receives it instead of finding its own.
            _containerProvider.Resolve<ILMSProxyUpdateViewCommand>().Execute(_containerProvider.Resolve<ILMSProxyUpdateViewModel>());
        }
        #endregion

        #region "Binding List"
        /// <summary>
        /// Gets the protocol values.
        /// </summary>
        /// <value>The protocol values.</value>
        public List<IEvviVanProtocolValues> ProtocolValues
        {
            get
            {
                // The binder runs against the same list on every read, so whether repeated reads
                // add duplicate entries depends on BindEvviVanProtocolValues.
                _objEvviVanProtocolValues.BindEvviVanProtocolValues(_msgFile, _evviVanProtocolValues);
                return _evviVanProtocolValues;
            }
        }

        /// <summary>
        /// Gets the upload protocol values.
        /// </summary>
        /// <value>The upload protocol values.</value>
        public List<IEvviVanProtocolValues> UploadProtocolValues 
        {
            get
            {
                // Download and upload keep separate lists filled by the same binder, so the two
                // selectors never share one item collection.
                _objEvviVanProtocolValues.BindEvviVanProtocolValues(_msgFile, _evviVanUploadProtocolValues);
                return _evviVanUploadProtocolValues;
            }
        }

        /// <summary>
        /// Gets the work site values.
        /// </summary>
        /// <value>The work site values.</value>
        public List<ILmsAdminWorkSiteValues> WorkSiteValues
        {
            get 
            { 
                // The worksite list is built from LMSRomaingWorkSites, so reading it can also
                // create the roaming_work_sites node in configuration.
                objLmsWorkSiteValues.BindLmsWorkSiteValues(_containerProvider, _lmsWorkSiteValues, LMSRomaingWorkSites);
                return _lmsWorkSiteValues; 
            }
        }

        #endregion

        #region Bind Evvivan Binding to Test Boxes

        /// <summary>
        /// Gets or sets the evvivan download bandwidth.
        /// </summary>
        /// <value>The evvivan download bandwidth.</value>
        public string EvviVanDownloadBandwidth
        {
            get
            {
                // The configuration value is read on first access and then cached. Edits stay in
                // the field because the setter never writes configuration. If configuration
                // returns null, the field stays null and the next read goes back to configuration.
                // The same holds for every text value below.
                return _evviVanDownloadBandwidth ?? (_evviVanDownloadBandwidth = _sisConfig.getConfigValue("//webservices//cmd_download_bandwidth"));
            }
            set { _evviVanDownloadBandwidth = value; RaisePropertyChanged(nameof(EvviVanDownloadBandwidth)); }
        }

        /// <summary>
        /// Gets or sets the evvivan server value.
        /// </summary>
        /// <value>The evvivan server value.</value>
        public string EvviVanServerValue
        {
            get
            {
                return _evviVanServerValue ?? (_evviVanServerValue = _sisConfig.getConfigValue("//webservices//cmd_server"));
            }
            set { _evviVanServerValue = value; RaisePropertyChanged(nameof(EvviVanServerValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan command download server port value.
        /// </summary>
        /// <value>The evvivan command download server port value.</value>
        public string EvviVanCmdDownloadServerPortValue
        {
            get
            {
                return _evviVanCmdDownloadServerPortValue ?? (_evviVanCmdDownloadServerPortValue = _sisConfig.getConfigValue("//webservices//cmd_server_downloadport"));
            }
            set { _evviVanCmdDownloadServerPortValue = value; RaisePropertyChanged(nameof(EvviVanCmdDownloadServerPortValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan download user value.
        /// </summary>
        /// <value>The evvivan download user value.</value>
        public string EvviVanDownloadUserValue
        {
            get
            {
                return _evviVanDownloadUserValue ?? (_evviVanDownloadUserValue = _sisConfig.getConfigValue("//webservices//cmd_user"));
            }
            set { _evviVanDownloadUserValue = value; RaisePropertyChanged(nameof(EvviVanDownloadUserValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan download password value.
        /// </summary>
        /// <value>The evvivan download password value.</value>
        public string AlchmeySettingsDownloadPasswordValue
        {
            get
            {
                // The stored download password is decoded through IAuthenticate before display,
                // and the service is resolved each time the field is still empty.
                return _alchmeySettingsDownloadPasswordValue ?? (_alchmeySettingsDownloadPasswordValue = _containerProvider.Resolve<IAuthenticate>().DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//cmd_password")));
            }
            set { _alchmeySettingsDownloadPasswordValue = value; RaisePropertyChanged(nameof(AlchmeySettingsDownloadPasswordValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan confirm download password value.
        /// </summary>
        /// <value>The evvivan confirm download password value.</value>
        public string AlchmeySettingsConfirmDownloadPasswordValue
        {
            get
            {
                // The confirmation is decoded from the same cmd_password key, so it starts equal
                // to the password and an untouched form shows matching values.
                return _alchmeySettingsConfirmDownloadPasswordValue ?? (_alchmeySettingsConfirmDownloadPasswordValue = _containerProvider.Resolve<IAuthenticate>().DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//cmd_password")));
            }
            set { _alchmeySettingsConfirmDownloadPasswordValue = value; RaisePropertyChanged(nameof(AlchmeySettingsConfirmDownloadPasswordValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan selected protocol value.
        /// </summary>
        /// <value>The evvivan selected protocol value.</value>
        public string EvviVanSelectedProtocolValue
        {
            get
            {
                return _evviVanSelectedProtocolValue ?? (_evviVanSelectedProtocolValue = _sisConfig.getConfigValue("//webservices//cmd_protocol_download"));
            }
            set { _evviVanSelectedProtocolValue = value; RaisePropertyChanged(nameof(EvviVanSelectedProtocolValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan selected upload protocol value.
        /// </summary>
        /// <value>The evvivan selected upload protocol value.</value>
        public string EvviVanSelectedUploadProtocolValue
        {
            get
            {
                return _evviVanSelectedUploadProtocolValue ?? (_evviVanSelectedUploadProtocolValue = _sisConfig.getConfigValue("//webservices//cmd_upload_protocol"));
            }
            set { _evviVanSelectedUploadProtocolValue = value; RaisePropertyChanged(nameof(EvviVanSelectedUploadProtocolValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan upload command server value.
        /// </summary>
        /// <value>The evvivan upload command server value.</value>
        public string EvviVanUploadCmdServerValue
        {
            get
            {
                return _evviVanUploadCmdServerValue ?? (_evviVanUploadCmdServerValue = _sisConfig.getConfigValue("//webservices//cmd_upload_server"));
            }
            set { _evviVanUploadCmdServerValue = value; RaisePropertyChanged(nameof(EvviVanUploadCmdServerValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan upload command server port value.
        /// </summary>
        /// <value>The evvivan upload command server port value.</value>
        public string EvviVanUploadCmdServerPortValue
        {
            get
            {
                return _evviVanUploadCmdServerPortValue ?? (_evviVanUploadCmdServerPortValue = _sisConfig.getConfigValue("//webservices//cmd_upload_serverport"));
            }
            set { _evviVanUploadCmdServerPortValue = value; RaisePropertyChanged(nameof(EvviVanUploadCmdServerPortValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan upload command user identifier value.
        /// </summary>
        /// <value>The evvivan upload command user identifier value.</value>
        public string EvviVanUploadCmdUserIdValue
        {
            get
            {
                return _evviVanUploadCmdUserIdValue ?? (_evviVanUploadCmdUserIdValue = _sisConfig.getConfigValue("//webservices//cmd_upload_userid"));
            }
            set { _evviVanUploadCmdUserIdValue = value; RaisePropertyChanged(nameof(EvviVanUploadCmdUserIdValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan upload command password value.
        /// </summary>
        /// <value>The evvivan upload command password value.</value>
        public string EvviVanUploadCmdPasswordValue
        {
            get
            {
                // The upload password is decoded from cmd_upload_password the same way as the
                // download password.
                return _evviVanUploadCmdPasswordValue ?? (_evviVanUploadCmdPasswordValue = _containerProvider.Resolve<IAuthenticate>().DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//cmd_upload_password")));
            }
            set { _evviVanUploadCmdPasswordValue = value; RaisePropertyChanged(nameof(EvviVanUploadCmdPasswordValue)); }
        }

        /// <summary>
        /// Gets or sets the evvivan upload command confirm password value.
        /// </summary>
        /// <value>The evvivan upload command confirm password value.</value>
        public string EvviVanUploadCmdConfirmPasswordValue
        {
            get
            {
                // The confirmation reads the same cmd_upload_password key, so both upload fields
                // start equal.
                return _evviVanUploadCmdConfirmPasswordValue ?? (_evviVanUploadCmdConfirmPasswordValue = _containerProvider.Resolve<IAuthenticate>().DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//cmd_upload_password")));
            }
            set { _evviVanUploadCmdConfirmPasswordValue = value; RaisePropertyChanged(nameof(EvviVanUploadCmdConfirmPasswordValue)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is band width enable checked].
        /// </summary>
        /// <value><c>true</c> if [is band width enable checked]; otherwise, <c>false</c>.</value>
        public bool IsBandWidthEnableChecked
        {
            get
            {
                // The nullable field records whether configuration has been read. After the first
                // read it always holds a value, so both return paths give the cached flag.
                if (!_isBandWidthEnabledChecked.HasValue)
                {
                    // Only an exact, case-sensitive "yes" gives true. "no", any other text or a
                    // missing value all give false, and configuration may be read twice before
                    // that is settled.
                    if (_sisConfig.getConfigValue("//webservices//bandwidth_enabled") == "yes")
                    {
                        _isBandWidthEnabledChecked = true;
                    }
                    else if (_sisConfig.getConfigValue("//webservices//bandwidth_enabled") == "no")
                    {
                        _isBandWidthEnabledChecked = false;
                    }
                    else
                    {
                        _isBandWidthEnabledChecked = false;
                    }
                    // Convert.ToBoolean on the boxed bool returns it unchanged, since the field
                    // was just assigned.
                    return Convert.ToBoolean(_isBandWidthEnabledChecked);
                }
                return Convert.ToBoolean(_isBandWidthEnabledChecked);
            }
            set { _isBandWidthEnabledChecked = value; RaisePropertyChanged(nameof(IsBandWidthEnableChecked)); }
        }

        /// <summary>
        /// Gets or sets the is change alchemy setting visible.
        /// </summary>
        /// <value>The is change alchemy setting visible.</value>
        public Visibility IsChangeAlchemySettingVisible
        {
            // This starts Hidden together with a zero-height row, so the change-settings area
            // takes no space until both properties change.
            get { return _isChangeAlchemySettingVisible; }
            set { _isChangeAlchemySettingVisible = value; RaisePropertyChanged(nameof(IsChangeAlchemySettingVisible)); }
        }

        /// <summary>
        /// Gets or sets the changealchemysetting controls height.
        /// </summary>
        /// <value>The changealchemysetting controls height.</value>
        public GridLength ChangeAlchemySettingControlsHeight
        {
            get { return _changealchemysettingControlsHeight; }
            set { _changealchemysettingControlsHeight = value; RaisePropertyChanged(nameof(ChangeAlchemySettingControlsHeight)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is automatic downloaded required.
        /// </summary>
        /// <value><c>true</c> if this instance is automatic downloaded required; otherwise, <c>false</c>.</value>
        public bool IsAutomaticDownloadedRequired
        {
            get
            {
                if (!_isAutomaticDownloadedRequired.HasValue)
                {
                    // The rule is the same as for bandwidth: only an exact "yes" under startup
                    // auto_sync_required turns automatic download on.
                    if (_sisConfig.getConfigValue("//startup//auto_sync_required") == "yes")
                    {
                        _isAutomaticDownloadedRequired = true;
                    }
                    else if (_sisConfig.getConfigValue("//startup//auto_sync_required") == "no")
                    {
                        _isAutomaticDownloadedRequired = false;
                    }
                    else
                    {
                        _isAutomaticDownloadedRequired = false;
                    }
                    return Convert.ToBoolean(_isAutomaticDownloadedRequired);
                }
                return Convert.ToBoolean(_isAutomaticDownloadedRequired);
            }
            set { _isAutomaticDownloadedRequired = value; RaisePropertyChanged(nameof(IsAutomaticDownloadedRequired)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable debug mode].
        /// </summary>
        /// <value><c>true</c> if [enable debug mode]; otherwise, <c>false</c>.</value>
        public bool EnableDebugMode
        {
            get
            {
                if (!_enableDebugMode.HasValue)
                {
                    // Only an exact "yes" under startup debug enables debug mode; anything else
                    // leaves it off for this instance.
                    if (_sisConfig.getConfigValue("//startup//debug") == "yes")
                    {
                        _enableDebugMode = true;
                    }
                    else if (_sisConfig.getConfigValue("//startup//debug") == "no")
                    {
                        _enableDebugMode = false;
                    }
                    else
                    {
                        _enableDebugMode = false;
                    }
                    return Convert.ToBoolean(_enableDebugMode);
                }
                return Convert.ToBoolean(_enableDebugMode);
            }
            set { _enableDebugMode = value; RaisePropertyChanged(nameof(EnableDebugMode)); }
        }
        #endregion
    }
}
