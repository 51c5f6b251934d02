/*
 * Holds the editable state of the LMS settings window. The constructor fills the protocol,
 * work-site and time-out choice lists. Each field is read lazily through ??=, so a config read
 * that returns null is not kept, and the next get reads config again. The setters change only the
 * fields in memory. LmsAdminSaveData later casts this object back from the command parameter and
 * writes the fields to config. The password fields are filled from the window's password boxes in
 * code-behind, not by binding.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.LMS.Commands;
using BriraTix.LMS.Commands.SubCommands;
using BriraTix.LMS.Model;
using Prism.Ioc;

namespace BriraTix.LMS.ViewModel
{
    /// <summary>
    /// View model for the LMS settings child window. Each field is read from config on its first
    /// get and kept until saved; the save, close and Show All commands take this object.
    /// </summary>
    public class LmsAdminUpdateViewModel : ObservableObject, ILmsAdminUpdateViewModel
    {
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Resolved once here; the lazy getters below read through these rather than the container.
        /// </summary>
        private readonly IQuatetroConfig _sisConfig;
        private readonly IAuthenticate _sisAuthentication;
        private string _message = string.Empty;
        /// <summary>
        /// A null field means "not read yet". Setting one to null makes its next get read the
        /// config value again.
        /// </summary>
        private string _lmsURLValue;
        private string _lmsProtocolValue;
        private string _lmsUserIdValue;
        private string _lmsPasswordValue;
        private string _lmsConfirmPasswordValue;
        private string _lmsWorkSiteValue;
        private string _lmsDownloadTimeOutValue;

        public LmsAdminUpdateViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
            _sisAuthentication = containerProvider.Resolve<IAuthenticate>();
            // The choice lists are filled before the view is created from this object, so bound
            // combo boxes find their items on first display.
            new LmsAdminURLProtocolValues().BindLmsProtocolValues(containerProvider, LMSProtocolValues);
            // The work-site choices come from the child nodes of roaming_work_sites. The selected
            // site itself is read from the location key below.
            new LmsAdminWorkSiteValues().BindLmsWorkSiteValues(containerProvider, LMSWorkSiteValues,
                _sisConfig.GetConfigValueOfChildNodes("//webservices//roaming_work_sites"));
            new LMSDownloadTimeOutIntegers().BindDownloadTimeOutValues(LMSDownloadTimeOutValues);
        }

        /// <summary>
        /// These lists are get-only and filled only in the constructor. No change notice is raised
        /// for them.
        /// </summary>
        public List<ILmsAdminURLProtocolValues> LMSProtocolValues { get; } = new List<ILmsAdminURLProtocolValues>();
        public List<ILmsAdminWorkSiteValues> LMSWorkSiteValues { get; } = new List<ILmsAdminWorkSiteValues>();
        public List<ILMSDownloadTimeOutIntegers> LMSDownloadTimeOutValues { get; } = new List<ILMSDownloadTimeOutIntegers>();

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// The manager address, without its scheme.
        /// </summary>
        public string LMSURLValue
        {
            // The user may type a scheme here. On save it is stripped (http or https, any case),
            // and a trailing slash is added unless the value is empty.
            get => _lmsURLValue ??= _sisConfig.getConfigValue("//webservices//lms_url");
            set
            {
                _lmsURLValue = value;
                RaisePropertyChanged(nameof(LMSURLValue));
            }
        }

        public string LMSProtocolValue
        {
            get => _lmsProtocolValue ??= _sisConfig.getConfigValue("//webservices//protocol");
            set
            {
                _lmsProtocolValue = value;
                RaisePropertyChanged(nameof(LMSProtocolValue));
            }
        }

        public string LMSUserIdValue
        {
            get => _lmsUserIdValue ??= _sisConfig.getConfigValue("//webservices//userid");
            set
            {
                _lmsUserIdValue = value;
                RaisePropertyChanged(nameof(LMSUserIdValue));
            }
        }

        /// <summary>
        /// The stored password is kept encoded and decoded here; the confirmation starts from the
        /// same value, so the two match until one is edited.
        /// </summary>
        public string LMSPasswordValue
        {
            // Both password getters decode the same stored value, each on its own first get.
            get => _lmsPasswordValue ??= _sisAuthentication.DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//password"));
            set
            {
                _lmsPasswordValue = value;
                // Clearing Message on each edit removes a stale mismatch or save message while the
                // user types.
                Message = "";
                RaisePropertyChanged(nameof(LMSPasswordValue));
            }
        }

        public string LMSConfirmPasswordValue
        {
            get => _lmsConfirmPasswordValue ??= _sisAuthentication.DecodeRC4Hash(_sisConfig.getConfigValue("//webservices//password"));
            set
            {
                _lmsConfirmPasswordValue = value;
                Message = "";
                RaisePropertyChanged(nameof(LMSConfirmPasswordValue));
            }
        }

        public string LMSWorkSiteValue
        {
            get => _lmsWorkSiteValue ??= _sisConfig.getConfigValue("//webservices//location");
            set
            {
                _lmsWorkSiteValue = value;
                RaisePropertyChanged(nameof(LMSWorkSiteValue));
            }
        }

        public string LMSDownloadTimeOutValue
        {
            // Reads the same database_sync_timeout key that the save writes back.
            get => _lmsDownloadTimeOutValue ??= GetDownloadTimeOutValues.GetLmsDownloadTimeOut();
            set
            {
                _lmsDownloadTimeOutValue = value;
                RaisePropertyChanged(nameof(LMSDownloadTimeOutValue));
            }
        }

        /// <summary>
        /// Each command is resolved from the container on every get, not cached in this object.
        /// </summary>
        public ICommand LmsAdminUpdateSaveCommand => _containerProvider.Resolve<ILmsAdminUpdateSaveCommand>();
        public ICommand LmsAdminUpdateCloseCommand => _containerProvider.Resolve<ILmsAdminUpdateCloseCommand>();
        public ICommand LmsAdminUpdateViewControlPanelCommand => _containerProvider.Resolve<ILmsAdminUpdateViewControlPanelCommand>();
        public ICommand LmsAdminUpdateOpenLmsUrlCommand => _containerProvider.Resolve<ILmsAdminUpdateOpenLmsUrlCommand>();
    }
}
