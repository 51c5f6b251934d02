/*
 * Groups exist here only as rows: a group with no members has no row, so GroupExist,
 * QueryGroupNames and RowsOf cannot see it. Every change goes to the repository first and is then
 * copied into this collection. LoadGroups discards the copy and rebuilds it from the database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;

namespace BriraTix.User.Model;

/// <summary>
/// The saved groups, one row per member, kept in step with the database. Groups are named by
/// their name, matched ignoring case (the screens refuse two names that differ only in case).
/// </summary>
public class GroupList : ObservableCollection<IDbGroup>, IGroupList
{
    private readonly IUserGroupRepository _userGroupRepository;

    public GroupList(IUserGroupRepository userGroupRepository)
    {
        _userGroupRepository = userGroupRepository;
    }

    /// <summary>
    /// Reloads every row from the database and returns how many there are.
    /// </summary>
    public int LoadGroups()
    {
        // Clearing first keeps a reload from doubling the rows.
        Clear();
        foreach (var row in _userGroupRepository.GetUsersEnrolledInGroupsOrderByName())
        {
            var group = new DbGroup();
            group.Populate(row.User_GroupID, row.Name, row.StudentNumber, row.UserRemote);
            Add(group);
        }
        return Count;
    }

    public void AddGroup(string groupname, ObservableCollection<IDbUser> users)
    {
        // The returned id is used for every member row. With an empty users list the group is
        // stored, but no row is added here, so GroupExist stays false for it.
        var groupId = _userGroupRepository.AddUserGroupAndReturnId(groupname);
        AddMembers(groupId, groupname, users);
    }

    public bool GroupExist(string groupname)
    {
        // The match goes through RowsOf, so "Team" finds rows named "team".
        return RowsOf(groupname).Any();
    }

    public bool IsUserInGroup(string studentNumber, string groupname)
    {
        // Unlike the group name, the student number must match exactly, case included.
        return RowsOf(groupname).Any(p => p.StudentNumber == studentNumber);
    }

    public IEnumerable QueryGroupNames()
    {
        // Distinct uses the default comparer, which is case-sensitive, so rows named "Team" and
        // "team" would both be listed.
        return this.Select(p => p.GroupName).Distinct().ToList();
    }

    public void RemoveGroup(string groupname)
    {
        // The rows are copied to a list so they can be removed from this collection without
        // enumerating it at the same time.
        var rows = RowsOf(groupname).ToList();
        // Several rows share one GroupID, so DeleteGroup runs once per distinct id.
        foreach (var groupId in rows.Select(p => p.GroupID).Distinct())
            _userGroupRepository.DeleteGroup(groupId);
        foreach (var row in rows)
            Remove(row);
    }

    public void RenameGroup(string oldname, string newname)
    {
        foreach (var groupId in RowsOf(oldname).Select(p => p.GroupID).Distinct().ToList())
            _userGroupRepository.UpdateGroupName(groupId, newname);
        // The loop above changed only the database, so the rows still match the old name here.
        foreach (var group in RowsOf(oldname).ToList())
            group.GroupName = newname;
    }

    /// <summary>
    /// Replaces the members of the group, which takes the name as given.
    /// </summary>
    public void UpdateGroup(string groupname, ObservableCollection<IDbUser> newusers)
    {
        var rows = RowsOf(groupname).ToList();
        // An unknown name becomes a new group with the given members.
        if (!rows.Any())
        {
            AddGroup(groupname, newusers);
            return;
        }
        var groupId = rows.First().GroupID;
        _userGroupRepository.DeleteAllUsersFromGroup(groupId);
        // Stores the name in the casing given, so "team" used to update "Team" is saved as "team".
        _userGroupRepository.UpdateGroupName(groupId, groupname);
        // After the old rows are removed, an empty newusers leaves the group with no rows in
        // memory.
        foreach (var row in rows)
            Remove(row);
        AddMembers(groupId, groupname, newusers);
    }

    public void DeleteUserFromGroup(string groupname, string studentNumber)
    {
        // Copied to a list first, because Remove inside the loop would otherwise change the
        // collection while it is being enumerated.
        foreach (var group in RowsOf(groupname).Where(p => p.StudentNumber == studentNumber).ToList())
        {
            _userGroupRepository.DeleteUserFromGroup(group.GroupID, studentNumber);
            Remove(group);
        }
    }

    private IEnumerable<IDbGroup> RowsOf(string groupname)
    {
        return this.Where(p => string.Equals(p.GroupName, groupname, StringComparison.CurrentCultureIgnoreCase));
    }

    private void AddMembers(long groupId, string groupname, IEnumerable<IDbUser> users)
    {
        foreach (var user in users)
        {
            // The member's current Remote is stored with the membership, and the new row carries
            // the same value.
            _userGroupRepository.AddUserToGroup(groupId, user.StudentNumber, user.Remote);
            var group = new DbGroup();
            group.Populate(groupId, groupname, user.StudentNumber, user.Remote);
            Add(group);
        }
    }
}
