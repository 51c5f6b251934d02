/*
 * Loads the info markup and binds it to an IPlayerViewModel, the interface the other player views
 * also take.
 */
using BriraTix.Core.Interface;
using System.Windows;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for EnrolledUsersPlayerInfoView.xaml
    /// </summary>
    public partial class EnrolledUsersPlayerInfoView
    {
        public EnrolledUsersPlayerInfoView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
