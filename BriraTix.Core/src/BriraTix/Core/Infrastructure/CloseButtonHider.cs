using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Hides and shows again the system menu of a window, and with it the close button of its
    /// title bar, while a step that must not be interrupted runs.
    /// </summary>
    public class CloseButtonHider
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly Window _window;

        public CloseButtonHider(Window window)
        {
            _window = window;
        }

        public void Hide()
        {
            var handle = Handle;
            if (handle != IntPtr.Zero)
            {
                SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
            }
        }

        public void Show()
        {
            var handle = Handle;
            if (handle != IntPtr.Zero)
            {
                SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) | WS_SYSMENU);
            }
        }

        private IntPtr Handle => _window == null ? IntPtr.Zero : new WindowInteropHelper(_window).Handle;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
    }
}
