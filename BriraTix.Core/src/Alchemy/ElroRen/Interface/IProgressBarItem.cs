/*
 * One progress-bar segment: a green flag, gradient fill and stroke brush.
 */
using System.Windows.Media;

namespace BriraTix.Core.Interface
{
    public interface IProgressBarItem
    {
        bool IsGreen { get; set; }
        LinearGradientBrush Color { get; set; }
        SolidColorBrush StrokeColor { get; set; }
    }
}
