using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for EnrolledUsersPlayerView.xaml
    /// </summary>
    public partial class EnrolledUsersPlayerView
    {
        public EnrolledUsersPlayerView(IPlayerViewModel vm)
        {
            InitializeComponent();
            // The trainee ListView inherits this, so its bindings resolve against vm.
            DataContext = vm;
        }
    }
}
