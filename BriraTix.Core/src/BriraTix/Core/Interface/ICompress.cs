namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Archives the data folders before they are cleared.
    /// </summary>
    public interface ICompress
    {
    }
}
