/*
 * Shows a login error window over the facilitator setup window, dimming and disabling that window
 * while the error is on screen. The title, message and button labels all come from the token
 * manager, which is also told whether the prompt is shown. Closing is always cancelled and the
 * window only hidden, so the instance stays alive. Try again either retries sign-in or, when
 * offline with no manager token, passes the setup window to the error command.
 */
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Facilitator.View;

/// <summary>
/// Interaktionslogik für FacilitatorLoginError.xaml
/// </summary>
public partial class FacilitatorLoginError : Window
{
    private readonly IContainerProvider _containerProvider;

    private readonly ICustomLogger logger;
    private readonly ITokenManager tokenManager;
    private readonly FacilitatorLoginSetup facilitatorLoginSetup;

    public FacilitatorLoginError(IContainerProvider containerProvider, ICustomLogger _customLogger,
        ITokenManager _tokenManager, FacilitatorLoginSetup _facilitatorLoginSetup)
    {
        InitializeComponent();

        _containerProvider = containerProvider;
        logger = _customLogger;
        tokenManager = _tokenManager;
        facilitatorLoginSetup = _facilitatorLoginSetup;

        tokenManager.SetIsErrorPromptShown(true);
        facilitatorLoginSetup.IsEnabled = false;
        facilitatorLoginSetup.Opacity = 0.4;
        facilitatorLoginSetup.Topmost = false;

        UpdateUi();

        // Fires on every visibility change, so the flag set above is cleared when the window first
        // appears as well as when it is hidden.
        IsVisibleChanged += ErrorWindow_IsVisibleChanged;
        Closing += ErrorWindow_Closing;
        Topmost = true;

    }




    private void ErrorWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        facilitatorLoginSetup.Opacity = 1;
        facilitatorLoginSetup.IsEnabled = true;
        facilitatorLoginSetup.Topmost = true;
        Visibility = Visibility.Hidden;
        // Every close path, including both buttons' Close calls, ends here, so the setup window is
        // always restored before control returns.
        e.Cancel = true;
    }

    private void ErrorWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        tokenManager.SetIsErrorPromptShown(false);
    }

    private void UpdateUi()
    {
        Title = tokenManager.GetErrorTitle();
        TryAgainButton.Content = tokenManager.GetSetupLocaleTranslation("TryAgain");
        CancelButton.Content = tokenManager.GetSetupLocaleTranslation("Cancel");
        ErrorText.Text = tokenManager.GetErrorMessage();
    }

    private void CancellButton_Click(object sender, RoutedEventArgs e)
    {
        Visibility = Visibility.Hidden;
        Close();
    }

    private void TryAgainButton_Click(object sender, RoutedEventArgs e)
    {
        Visibility = Visibility.Hidden;
        // Close is cancelled by ErrorWindow_Closing, so execution continues with the setup window
        // already re-enabled.
        Close();

        // Example: offline with no manager token goes to the error command; online, or offline
        // while holding a token, retries SignIn directly.
        if (!tokenManager.TestInternet() && tokenManager.GetManagerToken() == null)
        {
            _containerProvider.Resolve<IFacilitatorLoginErrorCommand>().Execute(facilitatorLoginSetup);
        }
        else
        {

            facilitatorLoginSetup.SignIn();
        }
    }
}
