/*
 * The sign-in setup window. On construction it restores the saved login locale and fills its
 * localized text, and while visible it dims and disables the application's main window. Sign-in
 * builds the manager URL from the admin view model's LMS value, then checks the internet
 * connection and WebView2. On success it marks setup successful, hides itself and runs the login
 * view command; on failure it passes an error title and message through the token manager to the
 * error command. If the window is hidden without a successful sign-in, the main window is closed.
 */
using BriraTix.Core;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Facilitator.View
{
    public partial class FacilitatorLoginSetup : Window
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger logger = null;
        private readonly IRestService restService = null;
        private readonly IFacilitatorLoginViewCommand facilitatorLoginViewCommand = null;
        private readonly ITokenManager tokenManager = null;
        private readonly ILmsAdminUpdateViewModel lmsAdminUpdateViewModel = null;
        private readonly IFacilitatorLoginErrorCommand facilitatorLoginErrorCommand = null;
        private readonly IFacilitatorLoginLangaugeCommand facilitatorLoginLangaugeCommand = null;
        private readonly IUserSettings userSettings = null;
        /// <summary>
        /// Tells a hide after a successful sign-in apart from any other hide; the visibility
        /// handler closes the main window when this is false.
        /// </summary>
        bool successfulSetup = false;

        public FacilitatorLoginSetup(IContainerProvider containerProvider,
                                     ICustomLogger _customLogger,
                                     IRestService _restService,
                                     IFacilitatorLoginViewCommand _facilitatorLoginViewCommand,
                                     ITokenManager _tokenManager,
                                     ILmsAdminUpdateViewModel _lmsAdminUpdateViewModel,
                                     IFacilitatorLoginErrorCommand _facilitatorLoginErrorCommand,
                                     IFacilitatorLoginLangaugeCommand _facilitatorLoginLangaugeCommand,
                                     IUserSettings _userSettings)
        {
            InitializeComponent();
            _containerProvider = containerProvider;
            logger = _customLogger;
            restService = _restService;
            facilitatorLoginViewCommand = _facilitatorLoginViewCommand;
            tokenManager = _tokenManager;
            lmsAdminUpdateViewModel = _lmsAdminUpdateViewModel;
            facilitatorLoginErrorCommand = _facilitatorLoginErrorCommand;
            facilitatorLoginLangaugeCommand = _facilitatorLoginLangaugeCommand;
            userSettings = _userSettings;

            Setup();

            IsVisibleChanged += SetupWindow_IsVisibleChanged;
            Closing += SetupWindow_Closing;
            StateChanged += FacilitatorLoginSetup_StateChanged;
            Topmost = true;
        }

        /// <summary>
        /// Also called by the language picker after Apply. It clears the error-prompt flag and
        /// successfulSetup each time, so every refresh starts from a not-yet-signed-in state.
        /// </summary>
        public void UpdateUi()
        {
            tokenManager.SetIsErrorPromptShown(false);
            successfulSetup = false;

            string copyright = $"2004-{DateTime.Now.Year}";
            Title = tokenManager.GetSetupLocaleTranslation("AlchemyPlayer");
            SignInButtonText.Text = tokenManager.GetSetupLocaleTranslation("SignIn");
            CopyWriteSignInText.Text = string.Format(tokenManager.GetSetupLocaleTranslation("CopyrightSignInPage"), copyright);
            SignInTextBox.Text = tokenManager.GetSetupLocaleTranslation("ActiveInternetConnectionRequired");
            WelcomeSignInTextBox.Text = tokenManager.GetSetupLocaleTranslation("WelcomeToAlchemyPlayer");
            LocaleText.Text = tokenManager.GetLocaleFullName();
        }

        /// <summary>
        /// Close is cancelled, so Close calls in SignIn only hide the window. Hiding still raises
        /// IsVisibleChanged, which decides the main window's fate.
        /// </summary>
        private void SetupWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        private void Setup()
        {
            // The locale must be set before UpdateUi, because every translation lookup reads the
            // token manager's current locale.
            tokenManager.SetLocale(userSettings.GetLoginLocale());
            UpdateUi();
        }

        /// <summary>
        /// Fires on both show and hide. The handler reads the Visibility property rather than the
        /// event's new value to pick the branch.
        /// </summary>
        private void SetupWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Window? mainWindow = Application.Current.MainWindow;

            if (Visibility == Visibility.Visible)
            {
                if (mainWindow != null)
                {
                    mainWindow.IsEnabled = false;
                    mainWindow.Opacity = Convert.ToDouble(.4);
                }
            }
            else if (!successfulSetup && mainWindow != null)
            { 
                // Reached when the window is hidden by the title-bar close or by any path that
                // does not set successfulSetup, so the application's main window is shut.
                mainWindow.Close();
            }
        }

        private void OnSignInClick(object sender, RoutedEventArgs e)
        {
            SignIn();
        }

        public void SignIn()
        {
            logger.Log("User clicked on Next Button", Category.Info, Priority.Low);
            Mouse.OverrideCursor = Cursors.Wait;
            string managerURL = tokenManager.ScrubUrl("http://" + lmsAdminUpdateViewModel.LMSURLValue);
            tokenManager.SetManagerURL(managerURL);
            logger.Log("Saved manager URL: " + managerURL, Category.Info, Priority.Low);

            // Both checks always run, so the WebView2 check happens even when the connection test
            // fails.
            bool testConnection = tokenManager.TestInternet();
            bool webviewInstalled = tokenManager.IsWebView2Installed(logger);

            if (testConnection && webviewInstalled)
            {
                logger.Log("Successfully established test connection to " + managerURL, Category.Info, Priority.Low);
                // Set before Close so the visibility handler sees true and leaves the main window
                // open.
                successfulSetup = true;
                this.Close();
                facilitatorLoginViewCommand.Execute(null);
            }
            else if (!webviewInstalled)
            {
                // When both checks fail, the missing-WebView message is shown instead of the
                // connection message.
                logger.Log("Unable to find a usable verison of WebView", Category.Info, Priority.Low);
                SetErrorMessage(tokenManager.GetSetupLocaleTranslation("Webview2NotInstalled"), tokenManager.GetSetupLocaleTranslation("UnableToFindUsableWebViewInstalled"));
            }
            else
            { 
                logger.Log("Unable to establish test connection to " + managerURL, Category.Info, Priority.Low);
                SetErrorMessage(tokenManager.GetSetupLocaleTranslation("InternetConnectionRequiredTitle"), tokenManager.GetSetupLocaleTranslation("InternetConnectionRequiredMessage"));
            }

            // Restored after every branch, success or error.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// The title and message go through the token manager because the error command receives
        /// only this window. The shown flag is set after the command has run.
        /// </summary>
        private void SetErrorMessage(string errorTitle, string errorMessage)
        {
            tokenManager.SetErrorTitle(errorTitle);
            tokenManager.SetErrorMessage(errorMessage);
            facilitatorLoginErrorCommand.Execute(this);
            tokenManager.SetIsErrorPromptShown(true);
        }

        private void ChangeLangaugeClick(object sender, MouseButtonEventArgs e)
        {
            facilitatorLoginLangaugeCommand.Execute(this);
        }

        /// <summary>
        /// Copies this window's new state (minimised, maximised or normal) to every other open
        /// application window, including the main window.
        /// </summary>
        private void FacilitatorLoginSetup_StateChanged(object? sender, EventArgs e)
        {
            WindowState newWindowState = WindowState;
            foreach (Window window in Application.Current.Windows)
            {
                if (window != this)
                {
                    window.WindowState = newWindowState;
                }
            }
        }
    }
}
