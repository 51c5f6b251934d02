using System.Windows;
using System.Windows.Media;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// The display scaling (DPI) of the screen a window is on.
    /// </summary>
    public static class DisplayScaleFactor
    {
        /// <summary>
        /// 1.0 is 96 DPI and 1.25 is 120 DPI; without a window both are 1.0.
        /// </summary>
        public static void GetScaleFactor(Window window, out double widthFactor, out double heightFactor)
        {
            widthFactor = 1.0;
            heightFactor = 1.0;
            if (window == null)
            {
                return;
            }

            var dpi = VisualTreeHelper.GetDpi(window);
            widthFactor = dpi.DpiScaleX;
            heightFactor = dpi.DpiScaleY;
        }
    }
}
