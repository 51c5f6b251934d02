/*
 * Binds to an IManageUserViewModel and turns mouse presses into view-model calls: the search box
 * resets it, the panel toggles lvUsers, and a list row sets ManageUserSelected.
 */
using BriraTix.Core.Interface;
using System.Windows.Controls;
using System.Windows.Input;

namespace BriraTix.User.View;
    public partial class ManageView : UserControl
    {
        private readonly IManageUserViewModel _viewModel;
        public ManageView(IManageUserViewModel viewModel) {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
        }
        private void searchBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.ResetSearchBox();
        }
        private void AllUserPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only Hidden switches to Visible; any other state, Collapsed included, becomes
            // Hidden.
            if (lvUsers.Visibility == System.Windows.Visibility.Hidden)
            {
                lvUsers.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                 lvUsers.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A row whose DataContext is not an IDbUser yields null, which is still assigned.
            var selectedUser = (sender as ListViewItem)?.DataContext as IDbUser;
            _viewModel.ManageUserSelected = selectedUser;
        }
    }
