/*
 * Loads the commands markup and sets the supplied player view model as the data context for its
 * bindings.
 */
using BriraTix.Core.Interface;
using System.Windows;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for CommandsView.xaml
    /// </summary>
    public partial class CommandsView
    {
        public CommandsView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
