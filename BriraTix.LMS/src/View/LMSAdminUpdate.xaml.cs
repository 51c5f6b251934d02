using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using BriraTix.LMS.ViewModel;

namespace BriraTix.LMS.View
{
    /// <summary>
    /// Interaction logic for LMSAdminUpdate.xaml
    /// </summary>
    public partial class LMSAdminUpdate : UserControl
    {
        private readonly LmsAdminUpdateViewModel _viewModel;

        public LMSAdminUpdate(ILmsAdminUpdateViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // A password box cannot be bound, so the stored password is copied in once and every
            // edit is copied back.
            _viewModel = viewModel as LmsAdminUpdateViewModel;
            if (_viewModel != null)
            {
                txtPassword.Password = _viewModel.LMSPasswordValue;
                txtConfirmPassword.Password = _viewModel.LMSConfirmPasswordValue;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null) return;
            if (sender == txtPassword) _viewModel.LMSPasswordValue = txtPassword.Password;
            else _viewModel.LMSConfirmPasswordValue = txtConfirmPassword.Password;
        }
    }
}
