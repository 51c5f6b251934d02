/*
 * Code-behind for a WPF user control that builds its XAML content and binds it to the injected
 * manage view model.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;

namespace BriraTix.Remotes.View
{
    public partial class RemotesManageView : UserControl
    {
        public RemotesManageView(IRemotesManageViewModel ViewModel)
        {
            InitializeComponent();

            this.DataContext = ViewModel;
        }
    }
}
