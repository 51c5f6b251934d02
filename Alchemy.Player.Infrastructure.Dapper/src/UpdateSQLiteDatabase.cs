/*
 * Brings the SQLite schema up to date by applying, in version order, each migration newer than the
 * version stored in the Version table. The constructor discovers the migrations once.
 * UpdateIfNeeded reads the stored version, then runs each newer migration and stamps its version,
 * all inside one transaction, so a failure leaves both the schema and the stamp as they were.
 */
using BriraTix.Core.Interface;
using BriraTix.Core.Models;
using System.Data;
using System.Reflection;
using Alchemy.Player.Infrastructure.Dapper.Migrations;
using Dapper;
using Version = BriraTix.Core.Models.Version;

namespace Alchemy.Player.Infrastructure.Dapper;

/// <inheritdoc cref="IUpdateSQLiteDatabase"/>
public class UpdateSQLiteDatabase : IUpdateSQLiteDatabase
{
	private readonly IDatabaseConnectionProvider _dbConnProvider;
	private readonly ICustomLogger _logger;

	/// <inheritdoc cref="IUpdateSQLiteDatabase.Migrations"/>
	public IMigration[] Migrations { get; private set; }

	public UpdateSQLiteDatabase(IDatabaseConnectionProvider dbConnProvider, ICustomLogger logger)
	{
		_dbConnProvider = dbConnProvider;
		_logger = logger;
		Migrations = GetMigrations().ToArray();
	}

	private IEnumerable<IMigration> GetMigrations()
	{
		// Takes the public subclasses of Migration from this assembly, creates each with its
		// parameterless constructor and sorts them ascending by Version, an order UpdateIfNeeded
		// relies on.
		return Assembly.GetExecutingAssembly().ExportedTypes.Where(x =>
				x.IsSubclassOf(typeof(Migration)))
			.Select(x => (IMigration)Activator.CreateInstance(x)).OrderBy(x => x.Version);
	}

	private void EnsureVersionTableExists()
	{
		using var conn = _dbConnProvider.GetDbConnection();
		conn.Execute($"CREATE TABLE IF NOT EXISTS Version(VersionNumber TEXT)");
	}

	private Version GetLatestVersion()
	{
		// First ensure the version table exists,
		// which may not in the case the database was just created.
		EnsureVersionTableExists();

		string versionNumber;

		using var conn = _dbConnProvider.GetDbConnection();
		versionNumber = conn.ExecuteScalar<string>("SELECT VersionNumber FROM Version LIMIT 1;");

		return new Version(versionNumber);
	}

	private void StampVersion(IDbTransaction transaction, Version latestVersion)
	{
		// The Version table holds a single row: the first stamp inserts it, and later stamps
		// overwrite it.
		if(transaction.Connection.ExecuteScalar<int>($"SELECT COUNT(*) FROM Version") <= 0)
			transaction.Connection.Execute($"INSERT INTO Version(VersionNumber) VALUES(@VersionNumber)", new { VersionNumber = latestVersion.ToString() });
		else
			transaction.Connection.Execute($"UPDATE Version SET VersionNumber = @VersionNumber", new { VersionNumber = latestVersion.ToString() });

		_logger.Log($"Stamping database version {latestVersion}", Category.Info, Priority.Medium);
	}

	/// <inheritdoc cref="IUpdateSQLiteDatabase.UpdateIfNeeded" />
	public void UpdateIfNeeded()
	{
		Version latestVersion = GetLatestVersion();
		using (var connection = _dbConnProvider.GetDbConnection())
		{
			connection.Open();
			var transaction = connection.BeginTransaction();

			try
			{
				foreach (var migration in Migrations)
				{
					// A migration whose version equals the stored one makes CompareTo return 0, so
					// it is skipped.
					if (latestVersion.CompareTo(migration.Version) < 0)
					{
						_logger.Log($"Running migration for {migration.Version}",Category.Info,Priority.Medium);
						migration.RunUpdate(transaction);

						// Advancing latestVersion after each step makes the stamp match the last
						// migration applied.
						latestVersion = migration.Version;
						StampVersion(transaction, latestVersion);
					}
				}

				transaction.Commit();
			}
			catch (Exception ex)
			{
				// The exception is logged and rethrown, so callers do not continue with the database
				// left at its previous version.
				transaction.Rollback();
				_logger.Log("Rollbacking update", Category.Info, Priority.Medium, GetType());
				_logger.LogException(ex);
				throw;
			}
		}
	}
}
