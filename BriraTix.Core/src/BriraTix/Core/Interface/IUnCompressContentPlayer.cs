namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks the content player.
    /// </summary>
    public interface IUnCompressContentPlayer
    {
        bool Extract(string tempZipPath, string contentPlayerPath);
    }
}
