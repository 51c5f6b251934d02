/*
 * Backs the proxy settings dialog. Each setting property loads its value from the IQuatetroConfig
 * webservices proxy entries on first read and caches it, with the stored password decoded through
 * IAuthenticate; bound edits overwrite the cache. SaveData writes the values back, storing the
 * password re-encoded only when it matches its confirmation. It then refreshes the LMS settings
 * and calls Close, which removes the first view in CPRegionName and closes the child window. Save
 * errors are logged, and a password mismatch is reported through Message.
 */
using System;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Webservice.Model;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.ViewModel
{
    public class LMSProxyUpdateViewModel: ObservableObject, ILMSProxyUpdateViewModel
    {
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IQuatetroConfig SisConfig;
        private readonly IAuthenticate _sisAuthentication;


        private ICommand _LMSProxyUpdateSaveCommand;
        private ICommand _LMSProxyUpdateCloseCommand;
        private ILmsProxyUpdateViewControlPanelCommand _LmsProxyUpdateViewControlPanelCommand;
        private IViewControlPanelCommand _viewControlPanelCommand;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Starts empty, so the bound message area shows nothing until a save reports a password
        /// mismatch.
        /// </summary>
        private string _message = string.Empty;
        
    
        /// --------------------Constructor-----------------------
        public LMSProxyUpdateViewModel(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _msgFile = _containerProvider.Resolve<IMessages>();
            SisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _regionManager = rm;
            _sisAuthentication = _containerProvider.Resolve<IAuthenticate>(); 
            _msgFile = _containerProvider.Resolve<IMessages>();
        }

        public string Message
        {
            get => _message;
            // Raises the change notification on every set, even when the value is unchanged.
            set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }


        /// <summary>
        /// Resolved on first access and then cached, so later reads return the same instance.
        /// </summary>
        public ICommand LmsProxyUpdateViewControlPanelCommand => _LmsProxyUpdateViewControlPanelCommand ??
                                                             (_LmsProxyUpdateViewControlPanelCommand =
                                                                 _containerProvider.Resolve<
                                                                     ILmsProxyUpdateViewControlPanelCommand>());

        public ICommand ViewControlPanelCommand => _viewControlPanelCommand ??
                                                   (_viewControlPanelCommand =
                                                       _containerProvider.Resolve<IViewControlPanelCommand>());
        /// <summary>
        /// Both dialog commands use canSaveData, which always returns true, so Close and Save are
        /// always enabled.
        /// </summary>
        public ICommand LMSProxyUpdateCloseCommand => _LMSProxyUpdateCloseCommand ??
                                                    (_LMSProxyUpdateCloseCommand =
                                                        new DelegateCommand<object>(Close, canSaveData));

        public ICommand LMSProxyUpdateSaveCommand => _LMSProxyUpdateSaveCommand ??
                                                    (_LMSProxyUpdateSaveCommand =
                                                        new DelegateCommand<object>(SaveData, canSaveData));

        private string _lmsProxyHostnameValue;
        public string LMSProxyHostnameValue
        {
            get
            {
                // The config value is read on every get, but ??= stores it only while the cache is
                // null. A null config value is read again next time, and setting the property to
                // null makes the next get reload it.
                var lmsProxyHostnameValue = SisConfig.getConfigValue("//webservices//proxy");
                return _lmsProxyHostnameValue ??= lmsProxyHostnameValue;
            }
            set
            {
                _lmsProxyHostnameValue = value;
                RaisePropertyChanged(nameof(LMSProxyHostnameValue));
            }
        }

        private string _lmsProxyUserIdValue;

        public string LMSProxyUserIdValue
        {
            get
            {
                var lmsProxyUserIdValue = SisConfig.getConfigValue("//webservices//proxy_userid");
                return _lmsProxyUserIdValue ??= lmsProxyUserIdValue;
            }
            set
            {
                _lmsProxyUserIdValue = value;
                RaisePropertyChanged(nameof(LMSProxyUserIdValue));
            }
        }

        private string _lmsProxyPasswordValue;

        public string LMSProxyPasswordValue
        {
            get
            {
                string pass = SisConfig.getConfigValue("//webservices//proxy_password");
                // Decoding runs only while the cache is null; after that the typed text is
                // returned, although the config read above still happens on each get.
                return _lmsProxyPasswordValue ??= _sisAuthentication.DecodeRC4Hash(pass);
            }
            set
            {
                _lmsProxyPasswordValue = value;
                // Clearing Message on edit removes a previous mismatch notice as soon as the user
                // retypes.
                Message = "";
                RaisePropertyChanged(nameof(LMSProxyPasswordValue));
            }
        }

        private string _lmsConfirmProxyPasswordValue;
        public string LMSConfirmProxyPasswordValue
        {
            get
            {
                string pass = SisConfig.getConfigValue("//webservices//proxy_password");
                // Starts from the same stored password, so both fields match until the user edits
                // one of them.
                return _lmsConfirmProxyPasswordValue ??= _sisAuthentication.DecodeRC4Hash(pass);
            }
            set
            {
                _lmsConfirmProxyPasswordValue = value;
                Message = "";
                RaisePropertyChanged(nameof(LMSConfirmProxyPasswordValue));
            }
        }

        private string _lmsProxyPortValue;
        public string LMSProxyPortValue
        {
            get
            {
                var lmsProxyPortValue =  SisConfig.getConfigValue("//webservices//proxy_port");
                return _lmsProxyPortValue ??= lmsProxyPortValue;
            }
            set
            {
                _lmsProxyPortValue = value;
                RaisePropertyChanged(nameof(LMSProxyPortValue));
            }
        }
        
        /// <summary>
        /// Values are read from the passed view model, not from this instance; a parameter of
        /// another type makes vm null, and the resulting exception is logged.
        /// </summary>
        public void SaveData(object parameter)
        {
            try
            {
                LMSProxyUpdateViewModel vm = parameter as LMSProxyUpdateViewModel;
                
                // Hostname and user id are written before the passwords are compared, so they stay
                // updated even when a mismatch stops the save.
                SisConfig.UpdateConfigValue("//webservices//proxy", vm.LMSProxyHostnameValue);
                
                SisConfig.UpdateConfigValue("//webservices//proxy_userid", vm.LMSProxyUserIdValue);

                string LmsProxyPasswordValue = vm.LMSProxyPasswordValue;
                string LmsConfirmProxyPasswordValue = vm.LMSConfirmProxyPasswordValue;
                
                // Equals compares ordinally and case-sensitively, so Secret and secret count as a
                // mismatch; a null password throws here and is logged.
                if (LmsProxyPasswordValue.Equals(LmsConfirmProxyPasswordValue))
                {
                    // The password is stored in encoded form, the same form the getters turn back
                    // into text with DecodeRC4Hash.
                    string lmsproxypasswordval = _sisAuthentication.GetRC4Hash(LmsProxyPasswordValue);
                    SisConfig.UpdateConfigValue("//webservices//proxy_password", lmsproxypasswordval);
                }
                else
                {
                    vm.Message = _msgFile.getMessage("ProxyPasswordsDidNotMatch");
                    // Returning here skips the port write and the refresh, and keeps the dialog
                    // open to show the message.
                    return;
                }
                
                SisConfig.UpdateConfigValue("//webservices//proxy_port", vm.LMSProxyPortValue);
                
                //call refresh data
                LmsAdminRefreshSimpleSoap lmsAdminWebService = new LmsAdminRefreshSimpleSoap();
                // The refresh runs before Close; if it throws, the catch logs it and the dialog
                // stays open.
                lmsAdminWebService.RefreshLmsSettings(_containerProvider);
                Close(null);
            }
            catch (Exception excep)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(excep);
            }
        }
        public bool canSaveData(object arg)
        {
            return true;
        }
        /// <summary>
        /// Checks the region name first so closing still works when the region is missing. Only the
        /// first view is removed before the child window service closes the window.
        /// </summary>
        public void Close(object arg)
        {
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                IRegion region = _regionManager.Regions["CPRegionName"];
                if (region.Views.Any())
                    region.Remove(region.Views.First());
            }
            _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
        }
    }
}
