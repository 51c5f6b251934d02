using System;
using System.Runtime.InteropServices;

namespace BriraTix.Player.Model
{
    /// <summary>
    /// The Windows calls the safe handles release their handles with.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);
    }
}
