/*
 * Contract that reports whether the zip at a path is valid.
 */
namespace BriraTix.Core.Interface
{
    public interface IZips
    {
        bool CheckIfZipIsValid(string zippath);
    }

}
