/*
 * Code-behind that builds the XAML, binds it to the supplied IUserViewModel and also keeps that
 * view model in a field.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;
    public partial class EnrolledUsersInfoView : UserControl
    {
        private IUserViewModel _viewModel;
        public EnrolledUsersInfoView(IUserViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
        }
    }
