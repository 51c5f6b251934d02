/*
 * Describes a group entry that pairs a group id and name with one student number and remote, all
 * set together through Populate.
 */
namespace BriraTix.Core.Interface
{
    public interface IDbGroup
    {
        long GroupID { get; set; }
        string GroupName { get; set; }
        string StudentNumber { get; set; }
        string UserRemote { get; set; }
        void Populate(long groupId, string name, string studentNumber, string userRemote);
    }
}
