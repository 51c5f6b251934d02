/*
 * Code-behind for the administrator sign-in view. It binds the supplied authentication view model
 * as data context and registers itself with that view model. Its focus and mouse-down handlers
 * both launch the virtual keyboard through the shared window helper.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for AdminAuthenticationView.xaml
    /// </summary>
    public partial class AdminAuthenticationView
    {
        public AdminAuthenticationView(IAuthenticationViewModel viewmodel)
        {
            InitializeComponent();

            DataContext = viewmodel;

            // Hands this view to the view model after the data context is set, so the view model
            // can act on the view it drives.
            viewmodel.MakeAwareOfView(this);

        }

        /// <summary>
        /// The focus and mouse-down handlers share one launch call, so either input path can open
        /// the keyboard.
        /// </summary>
        private void ShowVirtualKeyboard_GotFocus(object sender, RoutedEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }

        private void ShowVirtualKeyboard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.LaunchVirtualKeyboardDetectPhysicalKeyboard();
        }

    }
}
