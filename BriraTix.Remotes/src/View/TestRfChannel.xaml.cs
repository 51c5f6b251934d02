using System.Windows.Controls;

namespace BriraTix.Remotes.View
{
    /// <summary>
    /// Interaction logic for TestRfChannel.xaml
    /// </summary>
    public partial class TestRfChannel : UserControl
    {
        /// <summary>
        /// Takes no view model, so any DataContext is inherited from its parent.
        /// </summary>
        public TestRfChannel()
        {
            InitializeComponent();
        }
    }
}
