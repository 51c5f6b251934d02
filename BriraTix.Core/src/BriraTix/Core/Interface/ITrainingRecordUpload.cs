namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Uploads the stored training records.
    /// </summary>
    public interface ITrainingRecordUpload
    {
        void UploadTRs();
    }
}
