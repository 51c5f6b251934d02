/*
 * Drives a kiosk sign-in screen where a user enters a last name and an ID, then confirms their
 * identity in a Yes/No dialog before being enrolled and sent to their courses. Authenticate either
 * takes a user object directly or reads the ID from a PasswordBox and searches the shared
 * "UserList" collection. On a match it subscribes HandleValidateUserMessageReply to
 * MessageReplyEvent and publishes a confirmation MessageEvent; the handler unsubscribes itself
 * when the reply arrives. The child window's Closing event is hooked at construction and cancelled
 * unless AllowClose is set. In that case the user is asked whether to close the whole application
 * instead.
 */
using BriraTix.Authentication.View;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.Authentication.ViewModel
{
    class AuthenticationSingleUserViewModel : ObservableObject, IAuthenticationSingleUserViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _sisMsg;

        public IAdminAuthenticationViewShowAllCommand _adminAuthenticationCShowAllCommand;
        public ICommand _authenticateCommand;
        private string _authenticateInstructionsErrorMessage;
        private string _authenticateInstructionsText;
        private string _authenticateSelfServiceModeOffMessage;
        private string _authenticateTitleText;
        private string _authenticateUserName;
        private string _authenticatebtnShowAll;
        private string _authenticationButtonText;
        private string _authenticationCancelButtonText;
        private string _authenticationPasswordLabelText;
        private string _authenticationSingleUserNameLabelText;
        private string _authenticationSingleUserPasswordLabelText;
        private string _authenticationUserNameLabelText;
        private IBadgeRegistrationViewCommand _badgeRegistrationViewCommand;
        public ICloseAuthenticationCommand _closeAuthenticationCommand;
        private bool _isEnabled;
        private bool _isFocused;
        private bool _isReadOnly;
        private bool _isUserNameFocused;
        /// <summary>
        /// The window taken from IMessages.ChildWindow at construction; it stays null when that
        /// value is not a Window, and then no close prompt is hooked.
        /// </summary>
        private Window _objChildWindow;
        /// <summary>
        /// Holds the ID from the last Authenticate call; HandleValidateUserMessageReply uses it
        /// together with _username to find the user again.
        /// </summary>
        private string _studentNumber;
        private ISelfServiceNewUserViewCommand _selfServiceNewUserViewCommand;
        public ICommand _singleUserCloseCommand;
        /// <summary>
        /// Bound through Username for the typed last name, but Authenticate overwrites this field
        /// directly, without a change notification, when it is given a user object.
        /// </summary>
        private string _username;
        public IViewAuthenticationCommand _viewAuthenticationCommand;

        /// <summary>
        /// The four display strings are copied once here from the cached message properties.
        /// AddWindowClosingEvent runs now, so the window captured is whatever IMessages.ChildWindow
        /// holds when this view model is created.
        /// </summary>
        public AuthenticationSingleUserViewModel(IContainerProvider containerProvider, IMessages messages, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _sisMsg = messages;
            _customLogger = customLogger;
            _instructionsText = AuthenticateInstructionText;
            _titleText = AuthenticateTitleText;
            _authenticateButtonText = AuthenticateButtonText;
            _CancelButtonText = AuthenticateCancelButtonText;
            AddWindowClosingEvent();
            IsUserNameFocused = true;
        }

        public string _singleusernameLabelText { get; set; }
        public string _singleuserpasswordLabelText { get; set; }
        public string _singlefacilitatorusernameLabelText { get; set; }
        public string _singlefacilitatoruserpasswordLabelText { get; set; }

        public string _titleText { get; set; }
        public string _authenticateButtonText { get; set; }
        public string _CancelButtonText { get; set; }

        public string _instructionsText { get; set; }
        /// <summary>
        /// Each label below fetches its text from IMessages on first read and caches it in its
        /// backing field; a null result is not cached, so it is fetched again on the next read.
        /// </summary>
        public string AuthenticateSelfServiceModeOffMessage => _authenticateSelfServiceModeOffMessage ?? (_authenticateSelfServiceModeOffMessage = _sisMsg.getMessage("SelfServiceModeOffHelp"));
        public string AuthenticatebtnShowAll => _authenticatebtnShowAll ?? (_authenticatebtnShowAll = _sisMsg.getMessage("ShowAll"));
        public string AuthenticateUserName => _authenticateUserName ?? (_authenticateUserName = _sisMsg.getMessage("Administrator"));
        public string AuthenticateInstructionText => _authenticateInstructionsText ?? (_authenticateInstructionsText = _sisMsg.getMessage("SingleUserInstructionHelp"));
        public string AuthenticateTitleText => _authenticateTitleText ?? (_authenticateTitleText = _sisMsg.getMessage("KioskModeLogin"));
        public string AuthenticateButtonText => _authenticationButtonText ?? (_authenticationButtonText = _sisMsg.getMessage("Login"));
        public string AuthenticateCancelButtonText => _authenticationCancelButtonText ?? (_authenticationCancelButtonText = _sisMsg.getMessage("Cancel"));
        public string AuthenticateUserNameLabelText => _authenticationUserNameLabelText ?? (_authenticationUserNameLabelText = _sisMsg.getMessage("Username"));
        public string AuthenticatePasswordLabelText => _authenticationPasswordLabelText ?? (_authenticationPasswordLabelText = _sisMsg.getMessage("Password"));
        public string AuthenticateInstructionErrorMessage => _authenticateInstructionsErrorMessage ?? (_authenticateInstructionsErrorMessage = _sisMsg.getMessage("IncorrectLastNameOrID"));
        public string AuthenticateSingleUserNameLabelText => _authenticationSingleUserNameLabelText ?? (_authenticationSingleUserNameLabelText = _sisMsg.getMessage("UserLastName"));
        public string AuthenticateSingleUserPasswordLabelText => _authenticationSingleUserPasswordLabelText ?? (_authenticationSingleUserPasswordLabelText = _sisMsg.getMessage("EmployeeID"));
        /// <summary>
        /// These four texts are fetched from IMessages on every read rather than cached.
        /// </summary>
        public string NewUserText => _sisMsg.getMessage("AddNewUser");
        public string NewUserToolTip => _sisMsg.getMessage("AddNewUser");
        public string BadgeRegistrationText => _sisMsg.getMessage("ScanUserBadge");
        public string BadgeRegistrationToolTip => _sisMsg.getMessage("ScanUserBadge");
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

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

        public bool IsUserNameFocused
        {
            get
            {
                return _isUserNameFocused;
            }
            set
            {
                _isUserNameFocused = value;
                RaisePropertyChanged("IsUserNameFocused");
            }
        }

        /// <summary>
        /// Authenticate sets this to true after each failed lookup; because the setter does no
        /// equality check, the change notice is raised every time, even if the value was already
        /// true.
        /// </summary>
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
        /// The command objects below are resolved from the container on first access and reused
        /// after that.
        /// </summary>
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

        /// <summary>
        /// Both delegate commands can always execute, because canAuthenticate and canClose return
        /// true.
        /// </summary>
        public ICommand AuthenticateButtonCommand
        {
            get
            {
                return _authenticateCommand ?? (_authenticateCommand = new DelegateCommand<object>(Authenticate, canAuthenticate));
            }
        }

        public ICommand SingleUserCloseCommand
        {
            get
            {
                return _singleUserCloseCommand ?? (_singleUserCloseCommand = new DelegateCommand<object>(CloseSingleUserView, canClose));
            }
        }

        public ICommand SelfServiceNewUserViewCommand
        {
            get
            {
                return _selfServiceNewUserViewCommand ?? (_selfServiceNewUserViewCommand = _containerProvider.Resolve<ISelfServiceNewUserViewCommand>());
            }
        }

        public ICommand BadgeRegistrationCommand
        {
            get
            {
                return _badgeRegistrationViewCommand ?? (_badgeRegistrationViewCommand = _containerProvider.Resolve<IBadgeRegistrationViewCommand>());
            }
        }

        /// <summary>
        /// Reads the config on every get: only the exact, case-sensitive value "yes" at
        /// //training_module//show_barcode shows the badge button, so "Yes" collapses it.
        /// </summary>
        public Visibility BadgeRegistrationEnabled
        {
            get
            {
                var iQuatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();

                if (iQuatetroConfig.getConfigValue("//training_module//show_barcode") == "yes")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            // The setter stores no value; after rejecting values outside the Visibility enum it
            // only raises a change, so bindings read the getter again.
            set
            {
                if (!Enum.IsDefined(typeof(Visibility), value))
                    throw new ArgumentOutOfRangeException("value");

                RaisePropertyChanged("BadgeRegistrationEnabled");
            }
        }

        // This function is for when the user closes the Authentication View
        public void AddWindowClosingEvent()
        {

            AllowClose = false;
            if (_sisMsg.ChildWindow is Window objChildWindow)
            {
                _objChildWindow = objChildWindow;
                _objChildWindow.Closing += objChildWindow_Closing;
            }
        }

        public bool AllowClose { get; set; }

        /// <summary>
        /// Accepts either an IDbUser, which is used as is, or the PasswordBox holding the ID typed
        /// next to the bound Username.
        /// </summary>
        public void Authenticate(object parameter)
        {
            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
            try
            {
                IDbUser foundUser;
                if (parameter is IDbUser)
                {
                    IDbUser passedInUser = parameter as IDbUser;
                    _username = passedInUser.LastName;
                    _studentNumber = passedInUser.StudentNumber;
                    foundUser = passedInUser;
                }
                else
                {
                    // A parameter that is neither a user nor a PasswordBox leaves passwordBox
                    // null; the exception that follows is caught and logged below.
                    var passwordBox = parameter as PasswordBox;
                    _studentNumber = passwordBox.Password;
                    // The box is emptied right after reading, so the ID does not stay on screen
                    // whether or not the lookup succeeds.
                    passwordBox.Password = string.Empty;
                    //get the user with the same last name and the same id number
                    var _masterUserList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");
                    // Last name matches ignoring case, while the ID must match exactly under the
                    // current culture. For example, "smith" with "A123" finds Smith/A123 but not
                    // Smith/a123. FirstOrDefault returns the first of any duplicates, or null.
                    foundUser = _masterUserList.FirstOrDefault(
                        p => p.LastName.Equals(_username, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber.Equals(_studentNumber, StringComparison.CurrentCulture));
                }

                // When nothing matches, the error text is shown, focus is requested again and the
                // tried last name is logged; the typed Username is left in place.
                if (foundUser == null)
                {
                    var theMessageEvent = eventAggregator.GetEvent<MessageEvent>();

                    theMessageEvent.Publish(new Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = AuthenticateInstructionErrorMessage,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                    IsFocused = true;
                    _customLogger.Log("QUATETRO tracker -- Unable to Find User. LastName:" + _username, Category.Exception, Priority.High, GetType());
                }
                else
                {
                    //Create a event aggregator because we need to attach an event with a message back to the ViewModel
                    var replyToResetPassword = eventAggregator.GetEvent<MessageReplyEvent>();

                    //Subscribe the method to the event.with the event name HandleValidateUserMessageReply - has to match the function name below
                    replyToResetPassword.Subscribe(HandleValidateUserMessageReply);

                    // The reply handler was subscribed before this question is published, so the
                    // Yes/No answer reaches HandleValidateUserMessageReply. The text ends with
                    // first name, last name and ID, for example "Ann Smith (A123).".
                    var theMessageEvent = eventAggregator.GetEvent<MessageEvent>();

                    theMessageEvent.Publish(new Message
                    {
                        CreatedDateTime = DateTime.Now,
                        InformationalMessage = $"{_sisMsg.getMessage("PleaseConfirmYouAre")} {foundUser.FirstName} {foundUser.LastName} ({foundUser.StudentNumber}).",
                        MessageBoxButton = MessageBoxButton.YesNo,
                        MessageBoxImage = MessageBoxImage.Question
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure from the lookup or from publishing is logged and not rethrown.
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// While AllowClose is false, every close of the child window is cancelled and replaced by
        /// a Yes/No prompt. This class sets AllowClose to true only after a confirmed sign-in.
        /// </summary>
        private void objChildWindow_Closing(object sender, CancelEventArgs e)
        {
            if (AllowClose)
            {
                e.Cancel = false;
                return;
            }

            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

            //Create a event aggregator because we need to attach an event with a message back to the ViewModel
            var replyToWindowClose = eventAggregator.GetEvent<MessageReplyEvent>();

            //Subscribe the method to the event.with the event name HandleCloseMessageReply - has to match the function name below
            replyToWindowClose.Subscribe(HandleCloseMessageReply);

            var theMessageEvent = eventAggregator.GetEvent<MessageEvent>();

            theMessageEvent.Publish(new Message()
            {
                CreatedDateTime = DateTime.Now,
                InformationalMessage = _sisMsg.getMessage("SelfServiceModeClosePlayer"),
                MessageBoxButton = MessageBoxButton.YesNo,
                MessageBoxImage = MessageBoxImage.Error
            });

            // The close is cancelled here whatever the answer; a Yes is acted on in
            // HandleCloseMessageReply by closing the main window instead.
            e.Cancel = true;

        }

        /// <summary>
        /// Unsubscribes first so this handler acts once per confirmation; a reply other than Yes or
        /// No changes nothing.
        /// </summary>
        private void HandleValidateUserMessageReply(IMessageReply obj)
        {
            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

            var theMessageEvent = eventAggregator.GetEvent<MessageReplyEvent>();
            theMessageEvent.Unsubscribe(HandleValidateUserMessageReply);

            try
            {

                switch (obj.MessageBoxResult)
                {
                    case MessageBoxResult.Yes:
                        {
                            _customLogger.Log("QUATETRO tracker -- User Validated Identity. LastName:" + _username, Category.Exception, Priority.High, GetType());

                            // Log user into the system
                            var iUserViewModel = _containerProvider.Resolve<IUserViewModel>();

                            // AllowClose is set before the sign-in screen is closed below, so that
                            // close passes objChildWindow_Closing without another prompt.
                            iUserViewModel.RemoveWindowClosingEvent();

                            AllowClose = true;

                            //Log User in
                            var _masterUserList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList");

                            // The user is looked up again from the stored last name and ID rather
                            // than carried over from Authenticate, so this relies on _username and
                            // _studentNumber not having changed since then.
                            var foundUser = _masterUserList.FirstOrDefault(
                                p => p.LastName.Equals(_username, StringComparison.CurrentCultureIgnoreCase) && p.StudentNumber.Equals(_studentNumber, StringComparison.CurrentCulture));

                            var _usersEnrolledList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");

                            // Clear the users enrolled list and add this user
                            _usersEnrolledList.Clear();

                            var iEnrollMouseUserCommand = _containerProvider.Resolve<IEnrollMouseUserCommand>();

                            iEnrollMouseUserCommand.Execute(foundUser);

                            // Close the Sign-in Screen
                            var iAuthenticationSingleUserCloseCommand = _containerProvider.Resolve<IAuthenticationSingleUserCloseCommand>();

                            iAuthenticationSingleUserCloseCommand.Execute(null);

                            //Open My Courses View
                            var viewMyCoursesCommand = _containerProvider.Resolve<IViewMyCoursesCommand>();
                            viewMyCoursesCommand.Execute(null);
                            break;
                        }
                    // On No, the name is cleared and focus returns to the last-name box so another
                    // user can start over; the ID was already cleared from the PasswordBox in
                    // Authenticate.
                    case MessageBoxResult.No:
                        {
                            Username = string.Empty;
                            IsUserNameFocused = true;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }

        }

        /// <summary>
        /// Removes itself like the validate handler. A Yes closes the application's main window,
        /// while No leaves the sign-in window open because its close was already cancelled.
        /// </summary>
        private void HandleCloseMessageReply(IMessageReply obj)
        {
            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();

            var theMessageEvent = eventAggregator.GetEvent<MessageReplyEvent>();
            theMessageEvent.Unsubscribe(HandleCloseMessageReply);

            if (obj.MessageBoxResult == MessageBoxResult.Yes)
            {
                Application.Current.MainWindow.Close();
            }
        }

        //Close Import View
        public void CloseSingleUserView(object parameter)
        {
            // Closes the captured child window directly; exceptions, including when no window was
            // captured, are logged instead of thrown. While AllowClose is still false, this close
            // is intercepted and prompts just like a user close.
            try
            {
                _objChildWindow.Close();
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        public bool canAuthenticate(object arg)
        {
            return true;
        }

        public bool canClose(object arg)
        {
            return true;
        }
    }
}
