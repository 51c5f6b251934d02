namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks a creator course.
    /// </summary>
    public interface IUnCompressCreator
    {
    }
}
