namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The web service download choices.
    /// </summary>
    public interface IWebserviceDownloadViewModel
    {
        bool IsDownloadContentChecked { get; set; }
    }
}
