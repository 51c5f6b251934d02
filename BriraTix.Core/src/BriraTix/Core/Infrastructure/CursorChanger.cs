using System.Windows;
using System.Windows.Input;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Sets the cursor of the whole application from any thread.
    /// </summary>
    public static class CursorChanger
    {
        /// <summary>
        /// A null cursor (the default) gives each control its own cursor back.
        /// </summary>
        public static void SetCursor(Cursor cursor = null)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                Mouse.OverrideCursor = cursor;
            }
            else
            {
                dispatcher.Invoke(() => Mouse.OverrideCursor = cursor);
            }
        }
    }
}
