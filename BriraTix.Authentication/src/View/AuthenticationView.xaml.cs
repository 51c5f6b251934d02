/*
 * Code-behind for the general sign-in view. It binds and registers its view model, and can close
 * the window that hosts it.
 */
using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for AuthenticationView.xaml
    /// </summary>
    public partial class AuthenticationView 
    {
        public AuthenticationView(IAuthenticationViewModel viewmodel)
        {
            InitializeComponent();

            DataContext = viewmodel;

            // Registers this view with the view model, which can then reach members such as
            // CloseWindow.
            viewmodel.MakeAwareOfView(this);
        }

        public void CloseWindow()
        {
            // Resolves the owning window from the parent; the null-conditional call skips Close
            // when no window is found.
            Window.GetWindow(Parent)?.Close();
        }
    }
}
