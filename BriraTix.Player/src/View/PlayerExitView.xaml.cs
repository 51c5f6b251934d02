using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Asks before a course is left early; OK writes the record and closes the player.
    /// </summary>
    public partial class PlayerExitView
    {
        public PlayerExitView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
