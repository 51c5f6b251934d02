/*
 * Shell control with no logic of its own beyond loading its markup.
 */
using System.Windows.Controls;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for AuthenticationViewShell.xaml
    /// </summary>
    public partial class AuthenticationViewShell : UserControl
    {
        public AuthenticationViewShell()
        {
            InitializeComponent();
        }
    }
}
