namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Checks course archives.
    /// </summary>
    public interface IZipUtils
    {
        bool CheckIfZipIsValid(string zipPath);
    }
}
