namespace BriraTix.Core.Interface
{
    /// <summary>
    /// The course download list.
    /// </summary>
    public interface IWebserviceDownloadFileViewModel
    {
        void RefreshCourseList();
        void ResetDownloadAllEnabled();
        void ResetDownloadingMessage();
    }
}
