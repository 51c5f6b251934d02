/*
 * Code-behind for the change-password control; it only loads its markup and binds the injected
 * change-password view model as data context.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for AuthenticationChangePassword.xaml
    /// </summary>
    public partial class AuthenticationChangePassword : UserControl
    {
        public AuthenticationChangePassword(IAuthenticationChangePasswordViewModel ViewModel)
        {
            InitializeComponent();

            DataContext = ViewModel;
        }
    }
}
