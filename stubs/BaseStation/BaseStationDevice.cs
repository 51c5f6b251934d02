// Stand-in for the remotes' RF base station (USB serial device). It answers each 16-byte command
// frame on its pseudo-terminal with one 16-byte frame and sends the remotes' presses:
// [0-1] command | [2-5] base-station MAC | [6] flag | [7-10] remote ID | [11-14] data | [15] 0x0A.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace BaseStation
{
    public sealed class BaseStationDevice : IDisposable
    {
        private static readonly byte[] BroadcastMac = { 0xF0, 0x00, 0x00, 0x01 };
        private static readonly byte[] MacQuery = Convert.FromHexString("000FF000000100FFFFFFFF000000000A");

        private readonly PseudoTerminal _terminal = new PseudoTerminal();
        private readonly List<string> _received = new List<string>();
        private readonly Thread _reader;
        private readonly string _link;
        private volatile bool _stopped;

        public BaseStationDevice(string link = null, byte[] mac = null, byte channel = 0x1A, ushort version = 0x5A49)
        {
            Mac = mac ?? new byte[] { 0x1A, 0x2B, 0x3C, 0x4D };
            Channel = channel;
            Version = version;
            if (link != null)
            {
                File.Delete(link);
                File.CreateSymbolicLink(link, _terminal.SlavePath);
                _link = link;
            }
            _reader = new Thread(ReadLoop) { IsBackground = true, Name = "BaseStation" };
            _reader.Start();
            // A device answers at once. This one's first answer waits for its thread to start and its
            // code to be compiled, which on a busy machine can outlast the 150 ms the link gives its
            // first commands; so it answers one MAC query on the program's side before it is opened.
            _terminal.Exchange(MacQuery, new byte[16], 2000);
            lock (_received) _received.Clear();
        }

        public string SlavePath => _terminal.SlavePath;
        public byte[] Mac { get; }
        public byte Channel { get; private set; }
        public ushort Version { get; }
        public bool Connected { get; private set; }
        public bool Binding { get; private set; }
        public bool Answering { get; private set; }

        /// <summary>Every command frame received, as upper-case hex without spaces, oldest first.</summary>
        public IReadOnlyList<string> Received
        {
            get { lock (_received) return _received.ToList(); }
        }

        /// <summary>Writes a line per command frame received, when set.</summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// A remote's button press, sent only while the base station binds (a 0100 frame) or takes
        /// answers (a 0200 frame); code is the button's radio code (A5, B5, C5, D5, E5, F5 or 95).
        /// </summary>
        public bool Press(string remoteId, byte code, byte battery = 0x02)
        {
            byte command;
            if (Connected && Binding) command = 0x01;
            else if (Connected && Answering) command = 0x02;
            else return false;
            var frame = new byte[16];
            frame[0] = command;
            Array.Copy(Mac, 0, frame, 2, 4);
            Array.Copy(Convert.FromHexString(remoteId), 0, frame, 7, 4);
            frame[11] = battery;
            frame[14] = code;
            frame[15] = 0x0A;
            _terminal.Write(frame);
            return true;
        }

        private void ReadLoop()
        {
            var buffer = new byte[256];
            var pending = new List<byte>();
            while (!_stopped)
            {
                int count = _terminal.Read(buffer, 100);
                pending.AddRange(buffer.Take(count));
                while (pending.Count >= 16)
                {
                    var frame = pending.Take(16).ToArray();
                    pending.RemoveRange(0, 16);
                    Answer(frame);
                }
            }
        }

        private void Answer(byte[] frame)
        {
            string hex = Convert.ToHexString(frame);
            lock (_received) _received.Add(hex);
            Log?.WriteLine("received " + hex);

            var command = (frame[0] << 8) | frame[1];
            var addressed = frame.Skip(2).Take(4).ToArray();
            // Only the MAC query goes to the broadcast address; other frames must carry this MAC.
            if (!addressed.SequenceEqual(command == 0x000F ? BroadcastMac : Mac))
            {
                return;
            }
            var reply = new byte[16];
            reply[0] = frame[0];
            reply[1] = frame[1];
            Array.Copy(Mac, 0, reply, 2, 4);
            reply[7] = reply[8] = reply[9] = reply[10] = 0xFF;
            reply[15] = 0x0A;
            switch (command)
            {
                case 0x0001: Connected = true; break;
                case 0x0002: Connected = false; break;
                case 0x0003: reply[14] = (byte)(Version >> 8); reply[15] = (byte)Version; break;
                case 0x0005: Channel = frame[14]; break;
                case 0x0006: reply[14] = Channel; break;
                case 0x0008: Binding = Answering = false; break;
                case 0x0100: Binding = true; break;
                case 0x0011: Binding = false; break;
                case 0x0400: Binding = Answering = false; break;
                // Answer mode for all remotes: 01 01 (3 s) or 01 0B (1 s) opens it, 01 00 closes it.
                case 0x0012: Answering = frame[14] != 0x00; break;
            }
            _terminal.Write(reply);
        }

        public void Dispose()
        {
            _stopped = true;
            _reader.Join();
            if (_link != null)
            {
                File.Delete(_link);
            }
            _terminal.Dispose();
        }
    }
}
