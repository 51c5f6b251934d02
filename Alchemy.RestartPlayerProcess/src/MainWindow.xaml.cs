using System.Windows;

namespace Alchemy.RestartPlayerProcess
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Closes at once, so the helper never shows a window.
            Close();
        }
    }
}
