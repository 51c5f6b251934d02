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
            RemoteBattery = remoteBattery;
        }

        public int RemoteNumber { get; set; }
        public string MacAddress { get; set; }
        public string RemoteBattery { get; set; }
    }
}
