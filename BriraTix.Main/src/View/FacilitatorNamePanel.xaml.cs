using System.Windows.Controls;

namespace BriraTix.Main.View
{
    /// <summary>
    /// Interaction logic for FacilitatorNamePanel.xaml
    /// </summary>
    public partial class FacilitatorNamePanel : UserControl
    {
        public FacilitatorNamePanel()
        {
            // Loads the matching XAML; named controls exist only after this call.
            this.InitializeComponent();
        }
    }
}
