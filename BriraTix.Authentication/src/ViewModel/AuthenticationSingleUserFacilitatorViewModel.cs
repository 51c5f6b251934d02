/*
 * Runs a facilitator sign-in dialog in which a person enters a last name and a value that is
 * compared with a user's StudentNumber. Authenticate reads that value from the PasswordBox passed
 * as the command parameter and checks it against the "UserList" and "UsersEnrolledList"
 * collections resolved from the container. It then publishes either an error or a Yes/No
 * confirmation through MessageEvent. The reply arrives on MessageReplyEvent, where
 * HandleValidateUserMessageReply closes the dialog, moves the facilitator flag to the matched user
 * and writes a config value. Display texts are fetched lazily from IMessages and cached in their
 * backing fields.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using BriraTix.Core.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;

namespace BriraTix.Authentication.ViewModel
{
    public class AuthenticationSingleUserFacilitatorViewModel : ObservableObject, IAuthenticationSingleUserFacilitatorViewModel
    {
        private ICommand? _singleUserFacilitatorCloseCommand;
        private ICommand? _singleUserFacilitatorSignInCommand;
        /// <summary>
        /// Keeps the last entered password so the reply handler can find the same user again after
        /// the confirmation round trip.
        /// </summary>
        private string? _password;
        private readonly IContainerProvider _containerProvider;
        private readonly IMessages _sisMsg;
        private readonly IQuatetroConfig _sisConfig;
        private readonly ICustomLogger _customLogger;
        private string? _authenticatebtnShowAll;
        private string? _authenticateUserName;
        private string? _authenticateInstructionsText;
        private string? _authenticateTitleText;
        private string? _authenticationButtonText;
        private string? _authenticationCancelButtonText;
        private string? _authenticationUserNameLabelText;
        private string? _authenticationPasswordLabelText;
        private string? _authenticateInstructionsErrorMessage;
        private string? _facilitatorUsernameLabelText;
        private string? _facilitatorUserpasswordLabelText;
        /// <summary>
        /// Starts as an empty string rather than null, so the bound name box begins empty.
        /// </summary>
        private string? _facilitatorUsername = string.Empty;
        private bool _isUserNameFocused;
        private bool _isFocused;
        private bool _isReadOnly;
        private bool _isEnabled;

        /// <summary>
        /// Resolves the message, config and logger services once and keeps them for the object's
        /// lifetime. Other services are resolved on each call.
        /// </summary>
        public AuthenticationSingleUserFacilitatorViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();

            // Reading these lazy properties here triggers the message lookup and copies the result
            // into the underscore-named properties.
            _instructionsText = AuthenticateInstructionText;
            _titleText = AuthenticateTitleText;
            _authenticateButtonText = AuthenticateButtonText;
            _CancelButtonText = AuthenticateCancelButtonText;
            // Raises a change for IsUserNameFocused so a bound view can react when the dialog
            // opens.
            IsUserNameFocused = true;
        }

        /// <summary>
        /// Plain auto-properties without change notification, set only in the constructor.
        /// </summary>
        public string? _titleText { get; set; }
        public string? _authenticateButtonText { get; set; }
        public string? _CancelButtonText { get; set; }
        public string? _instructionsText { get; set; }

        /// <summary>
        /// Each text property runs getMessage on its first read and caches the result. If
        /// getMessage returns null, the lookup runs again on the next read.
        /// </summary>
        public string? AuthenticatebtnShowAll => _authenticatebtnShowAll ?? (_authenticatebtnShowAll = _sisMsg.getMessage("ShowAll"));
        public string? AuthenticateUserName => _authenticateUserName ?? (_authenticateUserName = _sisMsg.getMessage("Administrator"));
        public string? AuthenticateInstructionText => _authenticateInstructionsText ?? (_authenticateInstructionsText = _sisMsg.getMessage("PleaseEnterCredentials"));
        public string? AuthenticateTitleText => _authenticateTitleText ?? (_authenticateTitleText = _sisMsg.getMessage("FacilitatorAuthenticate"));
        public string? AuthenticateButtonText => _authenticationButtonText ?? (_authenticationButtonText = _sisMsg.getMessage("Login"));
        public string? AuthenticateCancelButtonText => _authenticationCancelButtonText ?? (_authenticationCancelButtonText = _sisMsg.getMessage("Cancel"));
        public string? AuthenticateUserNameLabelText => _authenticationUserNameLabelText ?? (_authenticationUserNameLabelText = _sisMsg.getMessage("Username"));
        public string? AuthenticatePasswordLabelText => _authenticationPasswordLabelText ?? (_authenticationPasswordLabelText = _sisMsg.getMessage("Password"));
        public string? AuthenticateInstructionErrorMessage => _authenticateInstructionsErrorMessage ?? (_authenticateInstructionsErrorMessage = _sisMsg.getMessage("IncorrectLastNameOrID"));
        public string? FacilitatorUsernameLabelText => _facilitatorUsernameLabelText ?? (_facilitatorUsernameLabelText = _sisMsg.getMessage("FacilitatorUserLastName"));
        public string? FacilitatorUserpasswordLabelText => _facilitatorUserpasswordLabelText ?? (_facilitatorUserpasswordLabelText = _sisMsg.getMessage("FacilitatorUserID"));



        public string? FacilitatorUsername
        {
            get { return _facilitatorUsername; }
            set
            {
                _facilitatorUsername = value;
                RaisePropertyChanged("FacilitatorUsername");
            }
        }



        /// <summary>
        /// Backed by the _instructionsText property, which starts as the localized instruction
        /// text.
        /// </summary>
        public string? InstructionsText
        {
            get { return _instructionsText; }
            set
            {
                _instructionsText = value;
                RaisePropertyChanged("InstructionsText");
            }
        }

        /// <summary>
        /// The command is created on first access and reused. Because canAuthenticate returns true,
        /// it can always execute.
        /// </summary>
        public ICommand SingleUserFacilitatorSignInCommand
        {
            get
            {
                return _singleUserFacilitatorSignInCommand ??
                    (_singleUserFacilitatorSignInCommand = new DelegateCommand<Object>(Authenticate, canAuthenticate));
            }
        }

        /// <summary>
        /// If the parameter is not a PasswordBox, the cast throws. The catch block only logs it, so
        /// no message is shown.
        /// </summary>
        public void Authenticate(object parameter)
        {
            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
            try
            {
                _password = ((PasswordBox)parameter).Password;
                // A user matches when LastName equals the typed name, ignoring case under the
                // current culture, and StudentNumber equals the password by ordinal string
                // equality.
                bool exists = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList").Any(p => (p.LastName.Equals(FacilitatorUsername, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber == _password));
                bool exists2 = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Any(p => (p.LastName.Equals(FacilitatorUsername, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber == _password));

                // Fails when nothing in UserList matches, or when the same credentials also match
                // someone in UsersEnrolledList. Example: "smith" matches a UserList entry "Smith",
                // but that person is also in UsersEnrolledList, so the error is shown.
                if (exists == false || exists2 == true)
                {
                    eventAggregator.GetEvent<MessageEvent>().Publish(new Message()
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = AuthenticateInstructionErrorMessage,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    ((PasswordBox)parameter).Password = string.Empty;
                    // After the password box is cleared, raises a change for IsFocused.
                    IsFocused = true;
                }
                else
                {
                    // Repeats the match to get the user object. The subscription below is made
                    // before publishing so the handler is in place for the reply.
                    var selectedUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList").FirstOrDefault(p => (p.LastName.Equals(FacilitatorUsername, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber == _password));

                    //Subscribe to the reply event.
                    eventAggregator.GetEvent<MessageReplyEvent>().Subscribe(HandleValidateUserMessageReply);
                    // Because exists was true this is normally non-null. The check guards against
                    // the collection changing between the two queries.
                    if (selectedUser != null)
                    {
                        // Shows a Yes/No question with the matched user's first name, last name
                        // and number. The answer comes back through MessageReplyEvent.
                        eventAggregator.GetEvent<MessageEvent>().Publish(new Message()
                        {
                            CreatedDateTime = DateTime.Now,
                            InformationalMessage = $"{_sisMsg.getMessage("PleaseConfirmYouAre")} {selectedUser.FirstName} {selectedUser.LastName} ({selectedUser.StudentNumber}).",
                            MessageBoxButton = MessageBoxButton.YesNo,
                            MessageBoxImage = MessageBoxImage.Question
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Unsubscribes before anything else, so replies to later, unrelated messages do not run
        /// this handler. It runs for every answer, not only Yes.
        /// </summary>
        private void HandleValidateUserMessageReply(IMessageReply obj)
        {
            IEventAggregator eventAggregator = _containerProvider.Resolve<IEventAggregator>();
            //Unsubscribe so doesnt call other events.
            eventAggregator.GetEvent<MessageReplyEvent>().Unsubscribe(HandleValidateUserMessageReply);

            try
            {
                // Only Yes changes state. Any other result just resets the focus and the name
                // field below.
                if (obj.MessageBoxResult == MessageBoxResult.Yes)
                {
                    //Track Facilitator
                    _customLogger.Log($@"QUATETRO tracker -- Facilitator Validated Identity. LastName:{FacilitatorUsername}", Category.Debug, Priority.Medium, GetType());

                    ((ICommand)_containerProvider.Resolve<ISingleUserFacilitatorCloseCommand>()).Execute(null);




                    // Clears the flag only on the first user found with IsFacilitator set, before
                    // the new facilitator is marked.
                    var selectedCheckedInUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList").FirstOrDefault(p => p.IsFacilitator);
                    if (selectedCheckedInUser != null)
                    {
                        selectedCheckedInUser.UpdateFacilitatorEnrollment(false); //uncheck the facilitator
                    }



                    // Depends on FacilitatorUsername and _password still holding the confirmed
                    // values, so this must run before FacilitatorUsername is cleared below.
                    var selectedUser = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList").FirstOrDefault(p => (p.LastName.Equals(FacilitatorUsername, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber == _password));
                    if (selectedUser != null)
                    {
                        selectedUser.UpdateFacilitatorEnrollment(true); //check the facilitator
                    }

                    // Persists "yes" at this config path after a confirmed selection.
                    _sisConfig.UpdateConfigValue("//training_module//selfservice_require_facilitator", "yes");
                }

                // Resets focus and the name field whatever the answer was.
                IsUserNameFocused = true;
                FacilitatorUsername = string.Empty;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }



        /// <summary>
        /// Ignores its argument.
        /// </summary>
        public bool canAuthenticate(object arg)
        {
            return true;
        }

        public ICommand SingleUserFacilitatorCloseCommand
        {
            get
            {
                return _singleUserFacilitatorCloseCommand ??
                    (_singleUserFacilitatorCloseCommand = new DelegateCommand(CloseSingleUserFacilitator));
            }
        }

        /// <summary>
        /// If the app state flag is set, turns off SelfServiceRequireFacilitator on the settings
        /// view model before the shared close command runs.
        /// </summary>
        public void CloseSingleUserFacilitator()
        {
            if (_containerProvider.Resolve<IAppState>().ReturnToSelfServiceSettingsAfterSelectFacilitator)
            {
                _containerProvider.Resolve<ISelfServiceSettingsViewModel>().SelfServiceRequireFacilitator = false;
            }

            ((ICommand)_containerProvider.Resolve<ISingleUserFacilitatorCloseCommand>()).Execute(null);
        }

        public bool IsUserNameFocused
        {
            get { return _isUserNameFocused; }
            set
            {
                _isUserNameFocused = value;
                RaisePropertyChanged(nameof(IsUserNameFocused));
            }
        }

        /// <summary>
        /// Like the other setters here, it calls RaisePropertyChanged on every assignment without
        /// comparing the old and new values.
        /// </summary>
        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = false;
                _isFocused = value;
                RaisePropertyChanged(nameof(IsFocused));
            }
        }

        /// <summary>
        /// Notifying flag that starts false. It is not assigned anywhere in this class.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged(nameof(IsReadOnly));
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }
    }
}
