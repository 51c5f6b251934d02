/*
 * Code-behind that builds the XAML and binds it to the supplied IManageUserViewModel as
 * DataContext.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

    public partial class ManageEnrolledUsersView : UserControl
    {
        public ManageEnrolledUsersView(IManageUserViewModel viewModel) {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
