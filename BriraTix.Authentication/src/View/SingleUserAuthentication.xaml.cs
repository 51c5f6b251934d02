/*
 * Code-behind for the single-user sign-in view: it loads its markup and binds the injected
 * single-user view model as data context.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Authentication.View
{
    /// <summary>
    /// Interaction logic for SingleUserAuthentication.xaml
    /// </summary>
    public partial class SingleUserAuthentication 
    {
        public SingleUserAuthentication(IAuthenticationSingleUserViewModel viewmodel)
        {
            InitializeComponent();
            DataContext = viewmodel;
        }

    }
}
