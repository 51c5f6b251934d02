/*
 * Authenticates a password typed into a PasswordBox together with the bound user name through
 * QuatetroAuthenticate. On success it runs the command stored in IMessages.SelectedCommand; on
 * failure it shows an error and turns the text red. Which check runs depends on
 * IMessages.Advanced: the change-setting and proxy-setting entries use the download check, and
 * everything else uses the normal one. The stored command runs only after MakeAwareOfView has
 * supplied a view. Closing the child window marks the kiosk control panel as not authenticated
 * when self-service mode is on.
 */
using BriraTix.Authentication.Model;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BriraTix.Authentication.ViewModel
{
    class AuthenticationViewModel : ObservableObject, IAuthenticationViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _sisMsg;

        public IAuthenticationAdminCloseCommand _adminAuthenticationCloseCommand;
        public IAdminAuthenticationViewShowAllCommand _adminAuthenticationCShowAllCommand;
        private Visibility _adminAuthenticationShowAllVisible;
        public ICommand _authenticateCommand;
        private string _authenticateInstructionsErrorMessage;
        private string _authenticateInstructionsText;
        public ICloseAuthenticationCommand _closeAuthenticationCommand;
        private Brush _foregroundColor;
        private bool _isEnabled;
        private bool _isFocused;
        private bool _isReadOnly;
        private Window _objChildWindow;
        public IViewAuthenticationCommand _viewAuthenticationCommand;

        /// <summary>
        /// The default closing handler is attached here, apart from the kiosk handler that
        /// AddWindowClosingEvent adds, and only when IMessages.ChildWindow is a Window at
        /// construction time.
        /// </summary>
        public AuthenticationViewModel(IContainerProvider containerProvider, IMessages messages, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _sisMsg = messages;
            _customLogger = customLogger;

            // set the view to null so the buttons that use the authentication are disabled.
            _view = null;

            // Black is the normal text colour; a failed attempt turns it red, and nothing in this
            // class sets it back.
            _foregroundColor = Brushes.Black;
            IsFocused = true;

            if (_sisMsg.ChildWindow is Window objChildWindow)
            {
                _objChildWindow = objChildWindow;
                _objChildWindow.Closing += DefaultAuthenticationViewModelWindow_Closing;
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification; Authenticate passes its current value
        /// to the authenticator.
        /// </summary>
        public string _username { get; set; }
        public string _usernameLabelText { get; set; }
        public string _passwordLabelText { get; set; }
        public string _titleText { get; set; }
        public string _authenticateButtonText { get; set; }
        public string _CancelButtonText { get; set; }
        public string _instructionsText { get; set; }

        /// <summary>
        /// Stays null until MakeAwareOfView is called; while it is null, a successful login runs no
        /// stored command.
        /// </summary>
        private UserControl _view { get; set; }

        /// <summary>
        /// Fetched once on first read and cached; a null message is fetched again on the next read.
        /// </summary>
        public string AuthenticateInstructionErrorMessage => _authenticateInstructionsErrorMessage ?? (_authenticateInstructionsErrorMessage = _sisMsg.getMessage("IncorrectUsernameOrPassword"));

        public string InstructionsText
        {
            get
            {
                return _instructionsText;
            }
            set
            {
                _instructionsText = value;
                RaisePropertyChanged("InstructionsText");
            }
        }

        public Visibility AdminAuthenticationShowAllVisible
        {
            get
            {
                return _adminAuthenticationShowAllVisible;
            }
            set
            {
                _adminAuthenticationShowAllVisible = value;
                RaisePropertyChanged("AdminAuthenticationShowAllVisible");
            }
        }

        public Brush ForegroundColor
        {
            get
            {
                return _foregroundColor;
            }
            set
            {
                _foregroundColor = value;
                RaisePropertyChanged("ForegroundColor");
            }
        }

        public ICommand AdminAuthenticationShowAllCommand
        {
            get
            {
                return _adminAuthenticationCShowAllCommand ?? (_adminAuthenticationCShowAllCommand = _containerProvider.Resolve<IAdminAuthenticationViewShowAllCommand>());
            }
        }

        public ICommand ViewAuthenticationCommand
        {
            get
            {
                return _viewAuthenticationCommand ?? (_viewAuthenticationCommand = _containerProvider.Resolve<IViewAuthenticationCommand>());
            }
        }

        public ICommand CloseAuthenticationCommand
        {
            get
            {
                return _closeAuthenticationCommand ?? (_closeAuthenticationCommand = _containerProvider.Resolve<ICloseAuthenticationCommand>());
            }
        }

        public ICommand AuthenticateButtonCommand
        {
            get
            {
                return _authenticateCommand ?? (_authenticateCommand = new DelegateCommand<object>(Authenticate, CanAuthenticate));
            }
        }

        public ICommand AdminAuthenticationCloseCommand
        {
            get
            {
                return _adminAuthenticationCloseCommand ?? (_adminAuthenticationCloseCommand = _containerProvider.Resolve<IAuthenticationAdminCloseCommand>());
            }
        }

        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                _isFocused = false;
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Must be called before authenticating for a success to run the stored command; passing
        /// null turns that off again.
        /// </summary>
        public void MakeAwareOfView(UserControl view)
        {
            _view = view;
        }

        // This function is for when the user closes the Authentication View
        public void AddWindowClosingEvent()
        {
            // Replaces the captured window with the current ChildWindow and attaches the kiosk
            // handler, which does nothing. Each call adds one more subscription, and each
            // RemoveWindowClosingEvent call removes one.
            if (_sisMsg.ChildWindow is Window objChildWindow)
            {
                _objChildWindow = objChildWindow;
                _objChildWindow.Closing += KioskAuthenticationWindow_Closing;
            }
        }

        /// <summary>
        /// Detaches one kiosk handler from the last captured window; the default closing handler
        /// attached in the constructor stays attached.
        /// </summary>
        public void RemoveWindowClosingEvent()
        {
            if (_objChildWindow != null)
            {
                _objChildWindow.Closing -= KioskAuthenticationWindow_Closing;
            }
        }

        private void KioskAuthenticationWindow_Closing(object sender, CancelEventArgs e)
        {

        }

        /*
        * Closing this authentication view
        * if we are using self service we need to turn off the authentication
        *  so users can log in again.
        */
        private void DefaultAuthenticationViewModelWindow_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close of the window. The mode matches "yes" in any case, for example
            // "YES", and only then is the control panel's completion flag reset. The close itself
            // is never cancelled.
            var IQuatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();

            var SelfServiceModeOn = IQuatetroConfig.getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase);
            if (SelfServiceModeOn)
            {
                var iViewControlPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>();

                iViewControlPanelCommand.KioskControlPanelAuthenticationComplete = false;
            }
        }

        public void Authenticate(object parameter)
        {
            try
            {
                var authenticator = new QuatetroAuthenticate();

                //Get the password from the user input
                if (!(parameter is PasswordBox passwordField))
                {
                    // Anything other than a PasswordBox ends the attempt silently, with no
                    // message.
                    return;
                }

                string pword = passwordField.Password;

                bool isAuthenticated;

                bool downloadSuccess = false;

                //if setting changes authenticate, to make sure normal player settings does not authenticate

                if (_sisMsg.Advanced == _sisMsg.getMessage("ChangeSetting") || _sisMsg.Advanced == _sisMsg.getMessage("ProxySettings"))
                {
                    // In the settings paths a successful download counts as success, but
                    // isAuthenticated stays false, so downloadSuccess decides the outcome in the
                    // else branch below. For example, if Advanced equals the ProxySettings text
                    // and the password is good, the stored command runs through that branch.
                    downloadSuccess = authenticator.downloadAuthentication(pword, _username);

                    isAuthenticated = false;
                }
                else
                {
                    isAuthenticated = authenticator.performAuthentication(pword, _username);
                }

                // Let the callback know if the authentication was successful or not
                if (isAuthenticated)
                {
                    // The stored command is cleared after it runs so a later login does not repeat
                    // it; the password box is not cleared on success.
                    if (_view != null)
                    {
                        (_sisMsg.SelectedCommand as ICommand)?.Execute(null);
                        _sisMsg.SelectedCommand = null;
                    }

                }
                else
                {
                    if (downloadSuccess)
                    {
                        if (_view != null)
                        {
                            var iCommand = _sisMsg.SelectedCommand as ICommand;
                            iCommand?.Execute(null);
                            _sisMsg.SelectedCommand = null;
                        }
                    }
                    else
                    {
                        // Reached when either the normal check or the download check fails: the
                        // error is shown, the password cleared, the text turned red and focus
                        // requested again.
                        var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

                        var theMessageEvent = eventAggregator.GetEvent<MessageEvent>();

                        theMessageEvent.Publish(new Message
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = AuthenticateInstructionErrorMessage,
                            MessageBoxButton = MessageBoxButton.OK,
                            MessageBoxImage = MessageBoxImage.Error
                        });
                        passwordField.Password = string.Empty;
                        ForegroundColor = Brushes.Red;
                        IsFocused = true;
                    }

                }

            }
            catch (Exception ex)
            {
                // Failures, including those from the authenticator, are logged and not rethrown.
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Always true, so this command never disables the button.
        /// </summary>
        public bool CanAuthenticate(object arg)
        {
            return true;
        }

    }
}
