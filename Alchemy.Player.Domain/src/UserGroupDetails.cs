/*
 * Flat row pairing one group's id and name with one member's student number and UserRemote.
 */
namespace Alchemy.Player.Domain
{
    public class UserGroupDetails
    {
        public UserGroupDetails()
        {
        }

        /// <summary>
        /// Copies all four fields; they are long or string, so the copy shares nothing mutable with
        /// the original.
        /// </summary>
        public UserGroupDetails(UserGroupDetails other)
        {
            User_GroupID = other.User_GroupID;
            Name = other.Name;
            StudentNumber = other.StudentNumber;
            UserRemote = other.UserRemote;
        }

        public long User_GroupID { get; set; }
        public string Name { get; set; }
        public string StudentNumber { get; set; }
        public string UserRemote { get; set; }
    }
}
