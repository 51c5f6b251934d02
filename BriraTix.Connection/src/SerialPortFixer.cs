using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Alchemy.Classes
{
    /// <summary>
    /// Clears the "abort on error" flag that some older serial drivers leave set on a port. While it
    /// is set, the first line error stops every later read and write until the error is cleared,
    /// which SerialPort never does. Only Windows ports carry the flag; elsewhere nothing is done.
    /// </summary>
    public static class SerialPortFixer
    {
        private const uint GenericReadWrite = 0xC0000000;
        private const uint OpenExisting = 3;
        // fAbortOnError is bit 14 of the DCB's bit-field word.
        private const int AbortOnError = 0x4000;

        [StructLayout(LayoutKind.Sequential)]
        private struct Dcb
        {
            public int DCBlength;
            public int BaudRate;
            public int Flags;
            public short wReserved;
            public short XonLim;
            public short XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public byte XonChar;
            public byte XoffChar;
            public byte ErrorChar;
            public byte EofChar;
            public byte EvtChar;
            public short wReserved1;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint access, uint shareMode, IntPtr security,
            uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(SafeFileHandle file, ref Dcb dcb);

        /// <summary>
        /// portName is the name SerialPort opens, e.g. "COM5". Throws IOException when the port
        /// cannot be opened or its state cannot be read or written.
        /// </summary>
        public static void Execute(string portName)
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }
            using SafeFileHandle port = CreateFile(@"\\.\" + portName, GenericReadWrite, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
            if (port.IsInvalid)
            {
                throw new IOException(portName + ": " + new Win32Exception().Message);
            }
            var dcb = new Dcb { DCBlength = Marshal.SizeOf<Dcb>() };
            if (!GetCommState(port, ref dcb))
            {
                throw new IOException(portName + ": " + new Win32Exception().Message);
            }
            if ((dcb.Flags & AbortOnError) != 0)
            {
                dcb.Flags &= ~AbortOnError;
                if (!SetCommState(port, ref dcb))
                {
                    throw new IOException(portName + ": " + new Win32Exception().Message);
                }
            }
        }
    }
}
