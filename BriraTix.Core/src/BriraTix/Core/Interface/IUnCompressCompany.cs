namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks a company course.
    /// </summary>
    public interface IUnCompressCompany
    {
    }
}
