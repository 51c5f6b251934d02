using BriraTix.Core.Interface;
using Prism.Ioc;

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

        /// <summary>
        /// The selection is kept in the "SelectedItemsPlayer" list, which the remove, change and
        /// identify commands are handed.
        /// </summary>
        private void UserEnrolledListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selected = ContainerLocator.Container.Resolve<IEnrolledUserList>("SelectedItemsPlayer");
            selected.Clear();
            foreach (IEnrolledUser user in UserEnrolledListView.SelectedItems)
                selected.Add(user);
        }
    }
}
