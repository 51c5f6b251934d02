/*
 * Code-behind for a WPF user control that builds its XAML content and binds it to the injected
 * remove view model.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Remotes.View
{
    public partial class RemoteRemoveView : UserControl
    {
        public RemoteRemoveView(IRemoteRemoveViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
    }
}
