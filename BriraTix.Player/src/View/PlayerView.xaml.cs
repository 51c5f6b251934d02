using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// The player window's content: the course page or the pause screen, the learners and their
    /// remote commands, and the playback buttons.
    /// </summary>
    public partial class PlayerView
    {
        public PlayerView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
