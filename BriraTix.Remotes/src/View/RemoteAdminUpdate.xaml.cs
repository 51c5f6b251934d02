/*
 * Code-behind for a WPF user control that loads its XAML and then sets the injected view model as
 * the data context its bindings resolve against.
 */
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Remotes.View
{
    /// <summary>
    /// Interaction logic for RemoteAdminUpdate.xaml
    /// </summary>
    public partial class RemoteAdminUpdate : UserControl
    {
        public RemoteAdminUpdate(IRemoteAdminUpdateViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
        }
    }
}
