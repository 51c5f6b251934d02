namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// One news message shown on the kiosk screen.
    /// </summary>
    public class Feed
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
    }
}
