/*
 * Code-behind for the connection status control; ViewModel stores the view model as DataContext
 * and reads it back cast to IConnectionStatusViewModel, throwing if DataContext holds another
 * type.
 */
namespace BriraTix.Connection.Views
{
    using System.Windows.Controls;

    using Core.Interface;

    /// <summary>
    ///     Interaction logic for ConnectionStatusView.xaml
    /// </summary>
    public partial class ConnectionStatusView : UserControl, IConnectionStatusView
    {
        public ConnectionStatusView()
        {
            InitializeComponent();
        }

        public IViewModel ViewModel
        {
            get => (IConnectionStatusViewModel) DataContext;
            set => DataContext = value;
        }
    }
}
