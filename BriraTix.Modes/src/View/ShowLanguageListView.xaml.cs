/*
 * Binds the injected language list view model as this control's DataContext after
 * InitializeComponent.
 */
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Modes.View
{
    public partial class ShowLanguageListView : UserControl
    {
        public ShowLanguageListView(IShowLanguageListViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
