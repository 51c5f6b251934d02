using System.Windows.Controls;

namespace xamlSpinnersWPF
{
    /// <summary>
    /// Interaction logic for ucSpinnerSwirl.xaml
    /// </summary>
    public partial class ucSpinnerSwirl : UserControl
    {
        /// <summary>
        /// The layout and visuals of the swirl come entirely from its XAML, so this constructor
        /// only needs to load it.
        /// </summary>
        public ucSpinnerSwirl()
        {
            InitializeComponent();
        }
    }
}
