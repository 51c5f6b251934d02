namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Downloads course files in the background.
    /// </summary>
    public interface IWebserviceDownloadFiles
    {
    }
}
