/*
 * Code-behind for a WPF user control that loads its XAML and then sets the injected view model as
 * the data context its bindings resolve against.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Remotes.View
{
    /// <summary>
    /// Interaction logic for RemoteTestRfChannel.xaml
    /// </summary>
    public partial class RemoteTestRfChannel : UserControl
    {
        public RemoteTestRfChannel(IRemoteTestRfChannelViewModel viewmodel)
        {
            InitializeComponent();

            this.DataContext = viewmodel;
        }
    }
}
