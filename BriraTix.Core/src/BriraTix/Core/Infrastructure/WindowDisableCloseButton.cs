using System;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// A window message hook (HwndSource.AddHook) that swallows the close command (Alt+F4, the
    /// system menu) while allowClosing is false.
    /// </summary>
    public class WindowDisableCloseButton
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        public bool allowClosing { get; set; } = true;

        public IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (!allowClosing && msg == WM_SYSCOMMAND && (wParam.ToInt32() & 0xFFF0) == SC_CLOSE)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
