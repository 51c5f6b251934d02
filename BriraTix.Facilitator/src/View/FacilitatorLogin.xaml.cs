/*
 * Labels the window in the token manager's setup language, then waits for the sign-in button. A
 * good login closes the window first and only then hands the token on, while a refused or failed
 * one keeps it open with an error. Every close, whatever its path, runs the Closed handler, which
 * uses _signedIn to tell a finished sign-in from a cancel. The manager address is read from the
 * token manager at each click, so the last one set is used.
 */
using Alchemy.RestApi.Interfaces;
using RestSharp;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Facilitator.View
{
    /// <summary>
    /// Signs a facilitator in to the manager site the setup (or worksite) window chose, with the
    /// manager's REST login. A facilitator sign-in opens the player; a worksite sign-in goes on to
    /// the worksite selection.
    /// </summary>
    public partial class FacilitatorLogin : Window
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IRestCapabilities _restCapabilities;
        private readonly IRestUser _restUser;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IMessages _messageFile;
        private readonly ICustomLogger _logger;
        private readonly ITokenManager _tokenManager;
        private readonly IUserViewModel _userViewModel;
        private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusViewModel;
        private readonly IUpdaterTask _updaterTask;
        private bool _signedIn;

        public FacilitatorLogin(IContainerProvider containerProvider, IRestCapabilities restCapabilities, IRestUser restUser, IQuatetroConfig quatetroConfig,
            IMessages messageFile, ICustomLogger logger, ITokenManager tokenManager, IUserViewModel userViewModel,
            IWebserviceWeldaRexStatusViewModel lmsStatusViewModel, IUpdaterTask updaterTask)
        {
            InitializeComponent();
            _containerProvider = containerProvider;
            _restCapabilities = restCapabilities;
            _restUser = restUser;
            _quatetroConfig = quatetroConfig;
            _messageFile = messageFile;
            _logger = logger;
            _tokenManager = tokenManager;
            _userViewModel = userViewModel;
            _lmsStatusViewModel = lmsStatusViewModel;
            _updaterTask = updaterTask;

            // All labels use the setup language held by the token manager, not the message file;
            // the title text also serves as heading and button caption.
            Title = _tokenManager.GetSetupLocaleTranslation("SignIn");
            SignInTitleText.Text = Title;
            SignInButton.Content = Title;
            CancelButton.Content = _tokenManager.GetSetupLocaleTranslation("Cancel");
            UserNameText.Text = _tokenManager.GetSetupLocaleTranslation("Username");
            PasswordText.Text = _tokenManager.GetSetupLocaleTranslation("Password");
            Closed += FacilitatorLogin_Closed;
            Topmost = true;
        }

        private void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            string managerURL = _tokenManager.GetManagerURL();
            // The wait cursor covers the whole application and is cleared in finally, even when
            // the login throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                IRestClient client = _restUser.CreateRestClient(managerURL);
                // Success needs both a true result and a non-empty token; the other outputs of
                // Login are not used.
                if (_restUser.Login(client, UserNameTextBox.Text, PasswordBox.Password, out IAuthenticationToken token, out _, out _, out _)
                    && !string.IsNullOrEmpty(token?.token))
                {
                    _logger.Log("Signed in to " + managerURL, Category.Info, Priority.Low);
                    // Must be set before Close, because Close raises Closed at once and the
                    // handler would otherwise reopen the setup window after a good sign-in.
                    _signedIn = true;
                    Close();
                    OnSignedIn(token);
                }
                else
                {
                    _logger.Log("Sign-in to " + managerURL + " was refused", Category.Info, Priority.Low);
                    // Error text comes from the message file, not the setup language; the password
                    // is cleared so it must be typed again.
                    ErrorText.Text = _messageFile.getMessage("IncorrectUsernameOrPassword");
                    PasswordBox.Password = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A thrown error is logged and shown as the same wrong-credentials text, but the
                // password is kept.
                _logger.LogException(ex);
                ErrorText.Text = _messageFile.getMessage("IncorrectUsernameOrPassword");
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// A worksite sign-in only lends its token to the worksite list. A facilitator sign-in
        /// gives the main window back and lets the downloads held back for it start.
        /// </summary>
        private void OnSignedIn(IAuthenticationToken token)
        {
            if (_tokenManager.GetIsWorksiteLogin())
            {
                // Only the worksite token is set; the facilitator session and GetIsSignedIn stay
                // as they were.
                _tokenManager.SetWorksiteManagerToken(token.token);
                _containerProvider.Resolve<IWorksiteSelectionViewCommand>().Execute(null);
                return;
            }

            // Storing the token makes GetIsSignedIn true, so the facilitator requirement command
            // stops opening the setup window.
            _tokenManager.SetManagerToken(token);
            Window mainWindow = Application.Current.MainWindow;
            // There may be no main window yet, so it is restored only when present.
            if (mainWindow != null)
            {
                mainWindow.IsEnabled = true;
                mainWindow.Opacity = 1;
            }
            _lmsStatusViewModel.Internet = null;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // What follows the cancel is decided by the Closed handler.
            Close();
        }

        /// <summary>
        /// Leaving a required sign-in without signing in goes back to the setup window, which
        /// closes the player if it is left in turn.
        /// </summary>
        private void FacilitatorLogin_Closed(object sender, EventArgs e)
        {
            // An unfinished worksite sign-in does not reopen the setup window.
            if (!_signedIn && !_tokenManager.GetIsWorksiteLogin())
            {
                _containerProvider.Resolve<IFacilitatorLoginSetupViewCommand>().Execute(null);
            }
        }
    }
}
