/*
 * A named playlist whose courses are IsInPlaylist link rows, starting as an empty set.
 * DisplayInSelfService is a nullable long, not a bool.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class CoursePlaylist
    {
        public CoursePlaylist()
        {
            IsInPlaylist = new HashSet<IsInPlaylist>();
        }

        public long CoursePlaylistId { get; set; }
        public string Name { get; set; }
        public long? DisplayInSelfService { get; set; }

        public virtual ICollection<IsInPlaylist> IsInPlaylist { get; set; }
    }
}
