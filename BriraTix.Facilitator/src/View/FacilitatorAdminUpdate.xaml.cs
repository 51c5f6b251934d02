/*
 * Shows the facilitator admin screen bound to its view model, whose facilitator-required check box
 * the save step writes as yes or no.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Facilitator.View
{
    /// <summary>
    /// Interaction logic for FacilitatorAdminUpdate.xaml
    /// </summary>
    public partial class FacilitatorAdminUpdate : UserControl
    {
        public FacilitatorAdminUpdate(IFacilitatorAdminUpdateViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
