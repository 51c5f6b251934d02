namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Unpacks a downloaded course.
    /// </summary>
    public interface IUncompressAlchemyCourse
    {
        bool ExtractAlchemyCourse(IDbCourse alchemyCourse);
    }
}
