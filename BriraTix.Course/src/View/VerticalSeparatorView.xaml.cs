using System.Windows.Controls;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for VerticalSeparatorView.xaml
    /// </summary>
    public partial class VerticalSeparatorView : UserControl
    {
        /// <summary>
        /// Parameterless and without a view model, so XAML can place it directly.
        /// </summary>
        public VerticalSeparatorView()
        {
            InitializeComponent();
        }
    }
}
