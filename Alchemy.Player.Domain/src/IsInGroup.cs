/*
 * Link row placing a student, by StudentNumber, into a UserGroup, by nullable UserGroupID, with a
 * UserRemote value.
 */
namespace Alchemy.Player.Domain
{
    public class IsInGroup
    {
        public long IsInGroupID { get; set; }
        public long? UserGroupID { get; set; }
        public string StudentNumber { get; set; }
        public string UserRemote { get; set; }

        public virtual UserGroup UserGroup { get; set; }

        public virtual Student User { get; set; }
    }
}
