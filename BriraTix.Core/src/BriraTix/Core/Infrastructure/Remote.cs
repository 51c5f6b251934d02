namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// One registered response remote: the number shown for it, its radio address and the battery
    /// image shown for it.
    /// </summary>
    public class Remote
    {
        public Remote(int remoteNumber, string macAddress, string remoteBattery)
        {
            RemoteNumber = remoteNumber;
            MacAddress = macAddress;
            RemoteBattery = BatteryImage(remoteBattery);
        }

        public int RemoteNumber { get; set; }
        public string MacAddress { get; set; }
        public string RemoteBattery { get; set; }

        /// <summary>
        /// The battery level a remote reports ("02", "01") or the code file keeps ("2", "1") as the
        /// image the code file writes back as that code; any other value is kept as given.
        /// </summary>
        private static string BatteryImage(string battery)
        {
            switch (battery)
            {
                case "2":
                case "02":
                    return "/BriraTix.Shell;component/Images/Icons-48/battery%20good-48.png";
                case "1":
                case "01":
                    return "/BriraTix.Shell;component/Images/Icons-48/battery%20low-48.png";
                default:
                    return battery;
            }
        }
    }
}
