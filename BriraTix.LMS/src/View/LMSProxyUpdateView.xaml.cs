using System.Windows;
using System.Windows.Controls;
using BriraTix.Core.Interface;
using BriraTix.LMS.ViewModel;

namespace BriraTix.LMS.View
{
    /// <summary>
    /// Interaction logic for LMSProxyUpdateView.xaml
    /// </summary>
    public partial class LMSProxyUpdateView : UserControl
    {
        private readonly LMSProxyUpdateViewModel _viewModel;

        public LMSProxyUpdateView(ILMSProxyUpdateViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            // A password box cannot be bound, so the stored password is copied in once and every
            // edit is copied back.
            _viewModel = viewModel as LMSProxyUpdateViewModel;
            if (_viewModel != null)
            {
                txtProxyPassword.Password = _viewModel.LMSProxyPasswordValue;
                txtConfirmProxyPassword.Password = _viewModel.LMSConfirmProxyPasswordValue;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_viewModel == null) return;
            if (sender == txtProxyPassword) _viewModel.LMSProxyPasswordValue = txtProxyPassword.Password;
            else _viewModel.LMSConfirmProxyPasswordValue = txtConfirmProxyPassword.Password;
        }
    }
}
