/*
 * Describes a stored playlist entry with a course code, id, name, long order and self-service
 * flag.
 */
namespace BriraTix.Core.Interface
{
    public interface IDbPlaylist
    {
        string CourseCode { get; set; }
        long Id { get; set; }
        string Name { get; set; }
        long Order { get; set; }
        bool IsInSelfService { get; set; }
    }
}
