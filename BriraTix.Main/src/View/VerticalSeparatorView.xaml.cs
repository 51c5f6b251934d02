using System.Windows.Controls;

namespace BriraTix.Main.View
{
    /// <summary>
    /// Interaction logic for VerticalSeparatorView.xaml
    /// </summary>
    public partial class VerticalSeparatorView : UserControl
    {
        public VerticalSeparatorView()
        {
            // Loads the matching XAML, which holds only an empty grid.
            this.InitializeComponent();
        }
    }
}
