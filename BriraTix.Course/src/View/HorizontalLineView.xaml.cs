using System.Windows.Controls;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for HorizontalLineView.xaml
    /// </summary>
    public partial class HorizontalLineView : UserControl
    {
        /// <summary>
        /// Takes no view model; its DataContext is inherited from whatever hosts it.
        /// </summary>
        public HorizontalLineView()
        {
            InitializeComponent();
        }
    }
}
