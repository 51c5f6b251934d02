// Stand-in for the base station's USB serial link: a Linux pseudo-terminal (libc posix_openpt).
// The device side reads and writes the master; the program opens the slave path (or a link to it).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace BaseStation
{
    public sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, TCSANOW = 0;

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int ptsname_r(int fd, byte[] buf, IntPtr len);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int fd; public short events; public short revents; }

        private readonly int _master;
        private readonly int _slave;
        private readonly object _writeLock = new object();

        /// <summary>The slave side's path, e.g. /dev/pts/3.</summary>
        public string SlavePath { get; }

        public PseudoTerminal()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                throw new IOException("No pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            var name = new byte[256];
            if (ptsname_r(_master, name, (IntPtr)name.Length) != 0)
            {
                throw new IOException("No pseudo-terminal name: errno " + Marshal.GetLastWin32Error());
            }
            SlavePath = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
            // The slave is kept open, so the master reads no end of file while the program has it
            // closed, and set raw: bytes pass unchanged, no echo, no line editing.
            _slave = open(SlavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            if (_slave < 0 || tcgetattr(_slave, termios) != 0)
            {
                throw new IOException("Cannot set up " + SlavePath + ": errno " + Marshal.GetLastWin32Error());
            }
            cfmakeraw(termios);
            tcsetattr(_slave, TCSANOW, termios);
        }

        /// <summary>Reads what the program wrote; returns 0 when nothing came within the timeout.</summary>
        public int Read(byte[] buffer, int timeoutMs)
        {
            var fd = new PollFd { fd = _master, events = POLLIN };
            if (poll(ref fd, 1, timeoutMs) <= 0 || (fd.revents & POLLIN) == 0)
            {
                return 0;
            }
            return Math.Max(0, (int)read(_master, buffer, (IntPtr)buffer.Length));
        }

        /// <summary>Writes in one call, so a frame reaches the program whole.</summary>
        public void Write(byte[] data)
        {
            lock (_writeLock)
            {
                write(_master, data, (IntPtr)data.Length);
            }
        }

        /// <summary>Writes on the program's side and reads there what comes back within the timeout, as the program would.</summary>
        public void Exchange(byte[] data, byte[] reply, int timeoutMs)
        {
            write(_slave, data, (IntPtr)data.Length);
            var part = new byte[reply.Length];
            var fd = new PollFd { fd = _slave, events = POLLIN };
            int got = 0;
            while (got < reply.Length && poll(ref fd, 1, timeoutMs) > 0 && (fd.revents & POLLIN) != 0)
            {
                int count = (int)read(_slave, part, (IntPtr)(reply.Length - got));
                if (count <= 0) break;
                Array.Copy(part, 0, reply, got, count);
                got += count;
            }
        }

        public void Dispose()
        {
            close(_slave);
            close(_master);
        }
    }
}
