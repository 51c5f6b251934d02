namespace BriraTix.Core.Interface
{
    /// <summary>
    /// A course file that a database course record names.
    /// </summary>
    public interface ICourseFile
    {
    }
}
