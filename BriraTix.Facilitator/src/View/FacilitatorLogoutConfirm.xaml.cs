/*
 * A sign-out confirmation dialog. While visible it dims and disables the application's main
 * window, and it restores the main window whenever it is hidden. Closing is intercepted so the
 * dialog is only hidden. Sign Out hides it, clears the session through the token manager and runs
 * the login requirement command resolved from the container.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows;

namespace BriraTix.Facilitator.View
{
    /// <summary>
    /// Interaction logic for FacilitatorLogoutConfirm.xaml
    /// </summary>
    public partial class FacilitatorLogoutConfirm : Window
    {
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger logger = null;
        private readonly ITokenManager tokenManager = null;

        public FacilitatorLogoutConfirm(IContainerProvider containerProvider, ICustomLogger _customLogger, ITokenManager _tokenManager)
        {
            InitializeComponent();
            Title = Alchemy.Localization.Translations.GetText("ConfirmSignOutTitle");
            _containerProvider = containerProvider;
            logger = _customLogger;
            tokenManager = _tokenManager;

            IsVisibleChanged += SetupWindow_IsVisibleChanged;
            Closing += SetupWindow_Closing;
            Topmost = true;
        }

        /// <summary>
        /// Cancelling the close keeps the instance for reuse; the resulting hide triggers the
        /// visibility handler, which re-enables the main window.
        /// </summary>
        private void SetupWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }

        /// <summary>
        /// Unlike the setup window, hiding this dialog always re-enables and undims the main
        /// window, whichever button was used.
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
            else
            {
                if (mainWindow != null)
                {
                    mainWindow.IsEnabled = true;
                    mainWindow.Opacity = Convert.ToDouble(1);
                }
            }
        }

        private void CancellButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
            Close();
        }

        /// <summary>
        /// The dialog is hidden first so the main window is restored before the session is cleared.
        /// The login requirement command is resolved from the container at click time, not held in
        /// a field.
        /// </summary>
        private void SignOutButton_Click(object sender, RoutedEventArgs e)
        {
             Visibility = Visibility.Hidden;
             Close();
            tokenManager.ClearSession();
            _containerProvider.Resolve<IFacilitatorLoginRequirementCommand>().Execute(null);
        }
    }
}
