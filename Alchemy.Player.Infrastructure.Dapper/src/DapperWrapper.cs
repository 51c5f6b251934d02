/*
 * Thin pass-through over Dapper's extension methods on IDbConnection, placed behind the
 * IDapperWrapper interface. Each method forwards its arguments unchanged and returns Dapper's
 * result.
 */
using Dapper;
using System.Collections.Generic;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper;

public class DapperWrapper : IDapperWrapper
{
    public IEnumerable<T> Query<T>(IDbConnection dbConnection, string query, object param = null) => dbConnection.Query<T>(query, param);
    /// <summary>
    /// QueryFirst throws when the query returns no rows. QueryFirstOrDefault below returns
    /// default(T) instead, such as null for a class or 0 for long.
    /// </summary>
    public T QueryFirst<T>(IDbConnection dbConnection, string query, object param = null) => dbConnection.QueryFirst<T>(query, param);
    public T QueryFirstOrDefault<T>(IDbConnection dbConnection, string query, object param = null) => dbConnection.QueryFirstOrDefault<T>(query, param);
    public int Execute(IDbConnection dbConnection, string sql, object param = null, IDbTransaction transaction = null) => dbConnection.Execute(sql, param, transaction);
    public T ExecuteScalar<T>(IDbConnection dbConnection, string sql, object param = null, IDbTransaction transaction = null) => dbConnection.ExecuteScalar<T>(sql, param, transaction);
}
