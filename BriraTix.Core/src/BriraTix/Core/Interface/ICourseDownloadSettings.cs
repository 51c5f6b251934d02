namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Saves the automatic course download settings.
    /// </summary>
    public interface ICourseDownloadSettings
    {
    }
}
