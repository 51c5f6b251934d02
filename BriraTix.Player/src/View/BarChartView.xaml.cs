/*
 * Code-behind that loads the bar chart markup and makes the given player view model its binding
 * source.
 */
using BriraTix.Core.Interface;
using System.Windows;

namespace BriraTix.Player.View
{
    /// <summary>
    /// Interaction logic for BarChartView.xaml
    /// </summary>
    public partial class BarChartView
    {
        public BarChartView(IPlayerViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
    }
}
