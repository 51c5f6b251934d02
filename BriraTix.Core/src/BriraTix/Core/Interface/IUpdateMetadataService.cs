namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Where the update files are served.
    /// </summary>
    public interface IUpdateMetadataService
    {
        /// <summary>
        /// The update host's base URL, or null when the tunable is not set or cannot be read.
        /// </summary>
        string GetBaseUrl();
    }
}
