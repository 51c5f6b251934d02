/*
 * Manages user groups by numeric id: create one and get its id back, rename it, delete it, and add
 * or remove members keyed by student number, with UserRemote stored alongside. Listing returns
 * flattened UserGroupDetails rows.
 */
using System.Collections.Generic;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IUserGroupRepository
    {
        IEnumerable<UserGroupDetails> GetUsersEnrolledInGroupsOrderByName();

        long AddUserGroupAndReturnId(string name);

        void AddUserToGroup(long groupId, string studentNumber, string userRemote);


        void DeleteGroup(long groupId);

        void DeleteUserFromGroup(long groupId, string studentNumber);


        void UpdateGroupName(long groupId, string groupName);

        void DeleteAllUsersFromGroup(long groupId);
    }
}
