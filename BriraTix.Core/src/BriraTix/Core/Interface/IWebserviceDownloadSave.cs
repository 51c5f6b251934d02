namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Saves the web service download settings.
    /// </summary>
    public interface IWebserviceDownloadSave
    {
    }
}
