using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Asks before the player is left from the pause screen, between courses.
    /// </summary>
    public partial class PlayerPauseExitView
    {
        public PlayerPauseExitView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
