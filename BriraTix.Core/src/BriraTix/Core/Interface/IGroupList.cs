/*
 * A collection of group entries with operations that work by group name: add, rename, update and
 * remove groups, and check whether a group exists. Membership is checked by student number, and
 * one user can be removed from a group. LoadGroups returns an int, and QueryGroupNames returns a
 * non-generic sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BriraTix.Core.Interface
{
    public interface IGroupList : ICollection<IDbGroup>
    {
        void AddGroup(string groupname, ObservableCollection<IDbUser> users);
        bool GroupExist(string groupname);
        bool IsUserInGroup(string studentNumber, string groupname);
        int LoadGroups();
        IEnumerable QueryGroupNames();
        void RemoveGroup(string groupname);
        void RenameGroup(string oldname, string newname);
        void UpdateGroup(string groupname, ObservableCollection<IDbUser> newusers);
        void DeleteUserFromGroup(string groupname, string studentNumber);
    }
}
