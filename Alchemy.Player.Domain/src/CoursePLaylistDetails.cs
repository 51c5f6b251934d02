/*
 * Flat row pairing one playlist with one course code and its position, with self-service as a
 * bool.
 */
namespace Alchemy.Player.Domain
{
    public class CoursePLaylistDetails
    {
        public long PlaylistId { get; set; }
        public string Name { get; set; }
        public string CourseCode { get; set; }
        public long Ordering { get; set; }
        public bool IsInSelfService { get; set; }
    }
}
