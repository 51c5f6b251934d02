namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Uploads the event log.
    /// </summary>
    public interface IUploadEventLogs
    {
        void Upload();
    }
}
