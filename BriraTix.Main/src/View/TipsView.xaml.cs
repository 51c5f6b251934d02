using System.Windows.Controls;

namespace BriraTix.Main.View
{
    /// <summary>
    /// Interaction logic for TipsView.xaml
    /// </summary>
    public partial class TipsView : UserControl
    {
        public TipsView()
        {
            // Loads the matching XAML, which holds only an empty grid.
            this.InitializeComponent();
        }
    }
}
