/*
 * Loads the remote-management markup and binds it to its own view model type, not the player view
 * model the other views take.
 */
using BriraTix.Core.Interface;
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for ManageRemotes.xaml
    /// </summary>
    public partial class ManageRemotes
    {
        public ManageRemotes(IManageRemotesViewModel viewmodel)
        {
            InitializeComponent();
            DataContext = viewmodel;
        }
    }
}
