/*
 * View model behind the administrator change-password screen. The constructor takes the DI
 * container and message source, and sets IsFocused to true so the view can start with focus. The
 * title text is read from the message source on first access. The close, save and show-all
 * commands are resolved from the container on first use and then cached. Message, the two
 * validation texts, font size, foreground brush and focus flag are plain bindable properties: each
 * raises a change notification by name on every set.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BriraTix.Authentication.ViewModel
{
    public class AuthenticationChangePasswordViewModel : ObservableObject, IAuthenticationChangePasswordViewModel
    {
        /// <summary>
        /// These command fields are public and start null; the command properties fill them on
        /// first access, and any value assigned first is returned instead of a resolved one.
        /// </summary>
        public IAuthenticationChangePasswordCloseCommand _authenticationChangePasswordCloseCommand;

        public IAuthenticationChangePasswordSaveCommand _authenticationChangePasswordSaveCommand;

        public IAuthenticationChangePasswordShowAllCommand _authenticationChangePasswordShowAllCommand;

        public int clickCount { get; set; }
        private readonly IMessages MsgFile;
        private readonly IContainerProvider _containerProvider;

        private string _authenticatePasswordTitle;
        /// <summary>
        /// Get-only and lazily loaded: the ChangeAdministratorPassword message is fetched on the
        /// first read and cached, and no change notification is raised.
        /// </summary>
        public string AuthenticatePasswordTitle
        {
            get
            {
                return _authenticatePasswordTitle ??
                       (_authenticatePasswordTitle = MsgFile.getMessage("ChangeAdministratorPassword"));
            }
          
        }

        private string _authenticateInvalidPassword;
        public string AuthenticateInvalidPassword
        {
            get { return _authenticateInvalidPassword; }
            set
            {
                _authenticateInvalidPassword = value;
                RaisePropertyChanged("AuthenticateInvalidPassword");
            }
        }

        private string _authenticateEmptyPassword;
        public string AuthenticateEmptyPassword
        {
            get { return _authenticateEmptyPassword; }
            set
            {
                _authenticateEmptyPassword = value;
                RaisePropertyChanged("AuthenticateEmptyPassword");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so the view binds to an empty message until
        /// one is set.
        /// </summary>
        private string _message = string.Empty;

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        private bool _isFocused;

        public AuthenticationChangePasswordViewModel(IContainerProvider containerProvider, IMessages messages)
        {
            _containerProvider = containerProvider;
            MsgFile = messages;
            // Set through the property, so the initial focus request raises a change notification.
            IsFocused = true;
        }

        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }
            set
            {
                // Only the incoming value is kept; because no equality check is made, setting the
                // same value again still raises IsFocused.
                _isFocused = false;
                _isFocused = value;
                RaisePropertyChanged("IsFocused");

            }
        }

        private float _fontText;
        public float FontText
        {
            get
            {
                return _fontText;
            }
            set
            {
                _fontText = value;
                RaisePropertyChanged("FontText");
            }
        }

        private System.Windows.Media.Brush _foregroundColor;

        public System.Windows.Media.Brush ForegroundColor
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

        /// <summary>
        /// Each command is resolved from the container the first time the view reads its property,
        /// then cached in its backing field for later reads.
        /// </summary>
        public ICommand AuthenticationChangePasswordCloseCommand => _authenticationChangePasswordCloseCommand ?? (_authenticationChangePasswordCloseCommand = _containerProvider.Resolve<IAuthenticationChangePasswordCloseCommand>());

        public ICommand AuthenticationChangePasswordSaveCommand => _authenticationChangePasswordSaveCommand ?? (_authenticationChangePasswordSaveCommand = _containerProvider.Resolve<IAuthenticationChangePasswordSaveCommand>());

        public ICommand AuthenticationChangePasswordShowAllCommand => _authenticationChangePasswordShowAllCommand ?? (_authenticationChangePasswordShowAllCommand = _containerProvider.Resolve<IAuthenticationChangePasswordShowAllCommand>());


    }
}
