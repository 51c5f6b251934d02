/*
 * Link row putting a course, by CourseCode, into a CoursePlaylist at an optional Ordering
 * position; both keys are nullable.
 */
namespace Alchemy.Player.Domain
{
    public class IsInPlaylist
    {
        public long IsInPlaylistId { get; set; }
        public long? CoursePlaylistId { get; set; }
        public string CourseCode { get; set; }
        public long? Ordering { get; set; }

        public virtual Course CourseCodeNavigation { get; set; }
        public virtual CoursePlaylist CoursePlaylist { get; set; }
    }
}
