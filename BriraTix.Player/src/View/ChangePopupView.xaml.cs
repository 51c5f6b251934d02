/*
 * Popup code-behind that builds the markup first, then makes the player view model the source for
 * its bindings.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for ChangePopupView.xaml
    /// </summary>
    public partial class ChangePopupView
    {
        public ChangePopupView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
