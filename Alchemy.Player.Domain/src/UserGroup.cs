/*
 * A named group whose members are IsInGroup link rows, held in a HashSet the constructor creates
 * empty.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain
{
    public class UserGroup
    {
        public UserGroup()
        {
            IsInGroup = new HashSet<IsInGroup>();
        }

        public long UserGroupId { get; set; }
        public string Name { get; set; }

        public virtual ICollection<IsInGroup> IsInGroup { get; set; }
    }
}
