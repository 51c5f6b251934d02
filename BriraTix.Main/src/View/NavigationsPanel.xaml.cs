using System.Windows.Controls;

namespace BriraTix.Main.View
{
    /// <summary>
    /// Interaction logic for NavigationsPanel.xaml
    /// </summary>
    public partial class NavigationsPanel : UserControl
    {
        public NavigationsPanel()
        {
            // Loads the matching XAML; named buttons exist only after this call.
            this.InitializeComponent();
        }
    }
}
