/*
 * Backs a child window for registering remotes and testing the RF channel. The constructor pulls
 * its collaborators and a named DisplayData from the Prism container, seeds the default message
 * and title, and passes itself to a new register model. The register, answer and control panel
 * commands are resolved from the container on first access and then cached, while cancel closes
 * the child window. Bound flags raise PropertyChanged on every set, and button captions are looked
 * up through IMessages on each read.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;
using Prism.Commands;
using Prism.Ioc;
using System.Windows.Input;

namespace BriraTix.Remotes.ViewModel
{
    public class RemoteTestRfChannelViewModel : ObservableObject, IRemoteTestRfChannelViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _message;
        private IRemoteTestRfChannelRegisterCommand _remoteRegisterCommand;
        private IRemoteTestRfChannelAnswerCommand _remoteTestRfChannelAnswerCommand;
        private ICommand _cancelButtonCommand;
        private IViewControlPanelCommand _remoteManageViewControlPanelCommand;
        private bool _registerkeyclickvalue;
        private bool _answerkeyClickValue;
        private DisplayData _displayData;
        private bool _isAnsweredEnabled;
        private bool _isAnswered;
        private string _messageTitles;
        /// <summary>
        /// Register starts enabled, while answer starts disabled because bool fields default to
        /// false.
        /// </summary>
        private bool _isRegisterEnabled = true;
        public RemoteTestRfChannelViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            IConnectionModel connectionModel = _containerProvider.Resolve<IConnectionModel>();
            RemoteRfchannel = new RemoteTestRfChannelRegisterNewModel(_containerProvider, this);
            // Resolved by the key DisplayDataRfChannel, so the container must register DisplayData
            // under that exact name; the default message is then written into the resolved
            // instance.
            DisplayData displayData = _containerProvider.Resolve<DisplayData>("DisplayDataRfChannel");
            DisplayData = displayData;
            RemoteTestRfChannelRegisterMessages message = new(_containerProvider);
            _messageTitles = message.DefaultTitle;
            DisplayData.Message = message.Default;
            _message = _containerProvider.Resolve<IMessages>();    
        }
        public IRemoteTestRfChannelRegisterNewModel RemoteRfchannel { get; set; }
        /// <summary>
        /// The ??= resolves the command only on the first read and stores it, so later reads return
        /// the same object and the container is not asked again.
        /// </summary>
        public ICommand RemoteRegister => _remoteRegisterCommand ??= _containerProvider.Resolve<IRemoteTestRfChannelRegisterCommand>();

        public ICommand RemoteAnswered => _remoteTestRfChannelAnswerCommand ??= _containerProvider.Resolve<IRemoteTestRfChannelAnswerCommand>();

        public ICommand RemoteManageViewControlPanelCommand => _remoteManageViewControlPanelCommand ??= _containerProvider.Resolve<IViewControlPanelCommand>();

        /// <summary>
        /// CanCancel always returns true, so the command never disables the cancel button.
        /// </summary>
        public ICommand RemoteRfChannelCancelButton => _cancelButtonCommand ??= new DelegateCommand<object>(RemoteCancel, CanCancel);

        public void RemoteCancel(object parameter)
        {
            // The window service is resolved anew on each cancel, and the container itself is
            // handed to CloseChildWindow.
            IShowChildWindow showChildWindow =  _containerProvider.Resolve<IShowChildWindow>();
            showChildWindow.CloseChildWindow(_containerProvider);
        }

        public bool CanCancel(object arg)
        {
            return true;
        }

        /// <summary>
        /// This setter and the flag setters below raise PropertyChanged even when the new value
        /// equals the old one.
        /// </summary>
        public bool RegisterkeyClickValue
        {
            get { return _registerkeyclickvalue; }
            set { _registerkeyclickvalue = value; RaisePropertyChanged(nameof(RegisterkeyClickValue)); }
        }

        public bool AnswerkeyClickValue
        {
            get { return _answerkeyClickValue; }
            set { _answerkeyClickValue = value; RaisePropertyChanged(nameof(AnswerkeyClickValue));
            }
        }

        public DisplayData DisplayData
        {
            get { return _displayData; }
            set
            {
                _displayData = value;
                RaisePropertyChanged(nameof(DisplayData));
            }
        }

        public bool IsRegisterEnabled 
        {
            get { return _isRegisterEnabled; }
            set { _isRegisterEnabled = value;
                RaisePropertyChanged(nameof(IsRegisterEnabled));
            }
        }

        public bool IsAnsweredEnabled { 
            get { return _isAnsweredEnabled; }
            set { _isAnsweredEnabled = value;
                RaisePropertyChanged(nameof(IsAnsweredEnabled));
            }
        }

        public bool IsAnswered { get { return _isAnswered; } set { _isAnswered = value; RaisePropertyChanged(nameof(IsAnswered)); } }
        
        public string MessageTitles { get { return _messageTitles; } set { _messageTitles = value; RaisePropertyChanged(nameof(MessageTitles)); } }

        /// <summary>
        /// These captions are not cached: every read calls getMessage with a fixed key, and since
        /// nothing raises a change for them, a bound view will not refresh them on its own.
        /// </summary>
        public string RegisterText => _message.getMessage("ActivateRemotes");
        public string AnswerText => _message.getMessage("TestRFChannel");
        public string CancelText => _message.getMessage("Cancel");
        public string ShowAllText => _message.getMessage("ShowAll");
    }
}
