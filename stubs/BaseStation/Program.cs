// Stand-in for the remotes' RF base station: starts the device on a pseudo-terminal, links the
// port name the player opens to it, and sends remote presses typed on standard input.
using System;
using System.Globalization;

namespace BaseStation
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string link = "COM";
            byte channel = 26;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--link") link = args[i + 1];
                else if (args[i] == "--channel") channel = byte.Parse(args[i + 1], CultureInfo.InvariantCulture);
            }
            using var device = new BaseStationDevice(link, channel: channel) { Log = Console.Out };
            Console.WriteLine($"base station on {device.SlavePath}, linked as {link}, MAC {Convert.ToHexString(device.Mac)}, channel {device.Channel}");
            Console.WriteLine("type: press <remote id, 8 hex digits> <code: a5 b5 c5 d5 e5 f5 95>; end with Ctrl-D");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 3 && words[0] == "press")
                {
                    bool sent = device.Press(words[1], byte.Parse(words[2], NumberStyles.HexNumber));
                    Console.WriteLine(sent ? "sent" : "not sent: the base station neither binds nor takes answers");
                }
            }
            return 0;
        }
    }
}
