/*
 * Code-behind that builds the XAML and sets the supplied IUserViewModel as DataContext, so
 * bindings resolve against it.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;
    public partial class EnrolledUsersView : UserControl
    {
        public EnrolledUsersView(IUserViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
