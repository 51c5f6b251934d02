/*
 * Badge registration control that binds to an IUserViewModel and hands each KeyDown in the barcode
 * text box, with its sender and event args, to DoBarcode.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.User.View;

    public partial class BadgeRegistrationView : UserControl
    {
        private readonly IUserViewModel _viewModel;
        public BadgeRegistrationView(IUserViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
        }
        private void barcodeTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            _viewModel.DoBarcode(sender, e);
        }
    }
