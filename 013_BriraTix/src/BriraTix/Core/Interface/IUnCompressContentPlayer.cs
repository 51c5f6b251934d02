namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks the content player.
    /// </summary>
    public interface IUnCompressContentPlayer
    {
    }
}
