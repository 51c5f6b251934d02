namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Download time-out option: the stored value and the text shown for it.
    /// </summary>
    public interface ILMSDownloadTimeOutIntegers
    {
        string DownloadTimeOutValue { get; set; }
        string DownloadTimeOutText { get; set; }
    }
}
