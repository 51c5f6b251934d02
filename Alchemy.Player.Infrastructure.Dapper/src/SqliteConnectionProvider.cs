/*
 * Each call returns a new, unopened SQLite connection built from the stored connection string, and
 * the caller must dispose it.
 */
using System.Data;
using Microsoft.Data.Sqlite;

namespace Alchemy.Player.Infrastructure.Dapper;

public class SqliteConnectionProvider : IDatabaseConnectionProvider
{
    private string _connectionString;

    public SqliteConnectionProvider(string connectionString)
    {
        _connectionString = connectionString;
    }

    public IDbConnection GetDbConnection()
    {
        return new SqliteConnection(_connectionString);
    }
}
