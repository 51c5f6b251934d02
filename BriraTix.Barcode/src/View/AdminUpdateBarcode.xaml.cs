/*
 * Loads the badge-registration screen's markup, then sets the given view model as the data context
 * its bindings read from.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Barcode.View
{
    /// <summary>
    /// Interaction logic for AdminUpdateBarcode.xaml
    /// </summary>
    public partial class AdminUpdateBarcode : UserControl
    {
        public AdminUpdateBarcode(IAdminUpdateBarcodeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
