using BriraTix.Core.Interface;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Confirms taking the selected learner out of the course being played.
    /// </summary>
    public partial class RemovePopupView
    {
        public RemovePopupView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
