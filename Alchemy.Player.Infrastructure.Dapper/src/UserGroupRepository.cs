/*
 * Stores user groups in User_Group and their memberships in Is_In_Group, encrypting student
 * numbers on write when the PiiEncryption feature is enabled. Each method opens its own
 * connection, and only DeleteGroup uses a transaction. DeleteGroup, AddUserGroupAndReturnId and
 * GetUsersEnrolledInGroupsOrderByName let exceptions reach the caller, while the other methods log
 * the message and return.
 */
using Prism.Ioc;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;
using System.Data;
namespace Alchemy.Player.Infrastructure.Dapper;

/// <inheritdoc cref="IUserGroupRepository"/>
public class UserGroupRepository : IUserGroupRepository
{
	private readonly IDatabaseConnectionProvider _databaseConnectionProvider;
	private readonly IDapperWrapper _dapperWrapper;
	private readonly IDataEncryptionService _dataEncryptionService;
	private readonly ICustomLogger _customLogger;
	private readonly IContainerProvider _containerProvider;

	public UserGroupRepository(IDatabaseConnectionProvider databaseConnectionProvider, IDapperWrapper dapperWrapper, IDataEncryptionService dataEncryptionService, IContainerProvider containerProvider)
	{
		_databaseConnectionProvider = databaseConnectionProvider;
		_dapperWrapper = dapperWrapper;
		_dataEncryptionService = dataEncryptionService;
		_containerProvider = containerProvider;
		_customLogger = _containerProvider.Resolve<ICustomLogger>();
	}

	/// <inheritdoc cref="IUserGroupRepository.AddUserGroupAndReturnId"/>
	public long AddUserGroupAndReturnId(string name)
	{
		using var conn = _databaseConnectionProvider.GetDbConnection();

		// The INSERT and last_insert_rowid() run in one command on the same connection, so the
		// value returned is the new group's row id.
		return _dapperWrapper.ExecuteScalar<long>(conn, @"INSERT INTO User_Group (Name)
                        VALUES (@Name);
                    SELECT last_insert_rowid()",
			new { Name = name });
	}

	/// <inheritdoc cref="IUserGroupRepository.AddUserToGroup"/>
	public void AddUserToGroup(long groupId, string studentNumber, string userRemote)
	{
		try
		{
			using var conn = _databaseConnectionProvider.GetDbConnection();
			// The feature flag is read on every call, so a number added while encryption is off
			// stays plain text even if the flag is later turned on.
			_dapperWrapper.Execute(conn, @"INSERT INTO Is_In_Group (User_GroupID, UserRemote,StudentNumber)
                        VALUES (@UserGroupId, @UserRemote, @StudentNumber)",
				new { UserGroupId = groupId
                    ,UserRemote = userRemote
                    ,StudentNumber =FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption)
					?_dataEncryptionService.EncryptString(studentNumber)
					:studentNumber
				});
		}
		catch (Exception e)
		{
			// Failures are logged by message only and swallowed, so the caller cannot tell whether
			// the member was added.
			_customLogger.Log(e.Message,Category.Info, Priority.High,GetType());
		}
		
	}

	/// <inheritdoc cref="IUserGroupRepository.DeleteGroup"/>
	public void DeleteGroup(long groupId)
	{
		using var conn = _databaseConnectionProvider.GetDbConnection();
		conn.Open();
		using var transaction = conn.BeginTransaction();
		try
		{
			// Members are removed before the group, so no Is_In_Group row is left pointing at a
			// deleted User_GroupID; both deletes commit or roll back together.
			_dapperWrapper.Execute(conn, @"DELETE FROM Is_In_Group
                                WHERE User_GroupID = @UserGroupId",
				new { UserGroupId = groupId }, transaction);

			_dapperWrapper.Execute(conn, @"DELETE FROM User_Group
                                WHERE User_GroupID = @UserGroupId",
				new { UserGroupId = groupId }, transaction);
			transaction.Commit();
		}
		catch (Exception e)
		{
			_customLogger.Log(e.Message, Category.Info, Priority.High, GetType());
			transaction.Rollback();
			_customLogger.Log("Transection Rollback", Category.Info,Priority.High);
			// Unlike the other write methods, this one rethrows a failed delete after the
			// rollback.
			throw;
		}			
	}

	/// <inheritdoc cref="IUserGroupRepository.DeleteUserFromGroup"/>
	public void DeleteUserFromGroup(long groupId, string studentNumber)
	{
		// A row matches only if EncryptString gives the same output for the same input and the
		// flag is in the same state as when the member was added; otherwise no row matches and
		// nothing is deleted.
		try
		{
			using var conn = _databaseConnectionProvider.GetDbConnection();
			// The student number is put in the form AddUserToGroup stored it in.
			_dapperWrapper.Execute(conn, @"DELETE FROM Is_In_Group 
                        WHERE User_GroupID = @UserGroupId 
                        AND StudentNumber = @StudentNumber",
				new { UserGroupId = groupId, StudentNumber = FeatureService.IsFeatureEnabled(FeatureService.Keys.PiiEncryption)
					? _dataEncryptionService.EncryptString(studentNumber)
					: studentNumber });
		}
		catch (Exception e)
		{
			_customLogger.Log(e.Message,Category.Info, Priority.High,GetType());
		}
		
	}

	/// <inheritdoc cref="IUserGroupRepository.GetUsersEnrolledInGroupsOrderByName"/>
	public IEnumerable<UserGroupDetails> GetUsersEnrolledInGroupsOrderByName()
	{
		using var conn = _databaseConnectionProvider.GetDbConnection();

    

		// The comma join keeps only memberships whose StudentNumber matches a Student row,
		// comparing the stored forms. DecryptString is applied to every row, and because it sits
		// inside a LINQ Select, it runs each time the result is enumerated.
		var result = _dapperWrapper.Query<UserGroupDetails>(
			conn, @"SELECT g.User_GroupID, g.Name, s.StudentNumber, iig.UserRemote
                        FROM User_Group AS g, Is_In_Group AS iig, Student AS s
                        WHERE g.User_GroupID = iig.User_GroupID
                        AND s.StudentNumber = iig.StudentNumber
                        ORDER BY g.Name")
                        .Select(x => new UserGroupDetails(x)
		{
			StudentNumber = _dataEncryptionService.DecryptString(x.StudentNumber)
		});

		return result;
	}

	/// <inheritdoc cref="IUserGroupRepository.UpdateGroupName"/>
	public void UpdateGroupName(long groupId, string groupName)
	{
		try
		{
			using var conn = _databaseConnectionProvider.GetDbConnection();
			// An unknown groupId updates no row and raises no error.
			_dapperWrapper.Execute(conn, @"UPDATE User_Group 
                        SET Name = @GroupName 
                        WHERE User_GroupID = @UserGroupId",
				new { UserGroupId = groupId, GroupName = groupName });
		}
		catch (Exception e)
		{
			_customLogger.Log(e.Message, Category.Info, Priority.High,GetType());
		}
		
	}

	/// <inheritdoc cref="IUserGroupRepository.DeleteAllUsersFromGroup"/>
	public void DeleteAllUsersFromGroup(long groupId)
	{
		try  
		{ 
			using var conn = _databaseConnectionProvider.GetDbConnection();
			// Only the memberships are removed; unlike DeleteGroup, the User_Group row stays.
			_dapperWrapper.Execute(conn, @"DELETE FROM Is_In_Group 
                        WHERE User_GroupID = @UserGroupId",
				new { UserGroupId = groupId });
		}
		catch (Exception e)
		{
			_customLogger.Log(e.Message,Category.Info, Priority.High,GetType());
		}
		
	}
}
