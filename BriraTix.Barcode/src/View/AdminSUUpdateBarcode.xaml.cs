/*
 * Loads the self-service barcode screen's markup, then sets the given view model as the data
 * context its bindings read from.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Barcode.View
{
    /// <summary>
    /// Interaction logic for AdminSUUpdateBarcode.xaml
    /// </summary>
    public partial class AdminSUUpdateBarcode : UserControl
    {
        public AdminSUUpdateBarcode(IAdminSUUpdateBarcodeViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
