using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// The screen between two courses of the playlist, and after the last one.
    /// </summary>
    public partial class PauseView
    {
        public PauseView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
