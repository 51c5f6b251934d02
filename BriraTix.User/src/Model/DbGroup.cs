/*
 * Holds one saved group entry: its ID, group name, student number and remote user value, which can
 * be set one by one or all at once through Populate.
 */
namespace BriraTix.User.Model;


public class DbGroup : BriraTix.Core.Interface.IDbGroup
{
    public long GroupID { get; set; }
    public string GroupName { get; set; }
    public string StudentNumber { get; set; }
    public string UserRemote { get; set; }

    public void Populate(long groupId, string name, string studentNumber, string userRemote)
    {
        GroupID = groupId;
        GroupName = name;
        StudentNumber = studentNumber;
        UserRemote = userRemote;
    }
}
