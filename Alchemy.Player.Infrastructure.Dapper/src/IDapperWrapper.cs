/*
 * Declares Dapper-style query and command operations that each take the open connection as an
 * argument rather than owning one. Only Execute and ExecuteScalar also accept a transaction.
 */
using System.Collections.Generic;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper
{
    public interface IDapperWrapper
    {
        IEnumerable<T> Query<T>(IDbConnection dbConnection, string query, object param = null);
        
        T QueryFirst<T>(IDbConnection dbConnection, string query, object param = null);
        
        T QueryFirstOrDefault<T>(IDbConnection dbConnection, string query, object param = null);
        
        int Execute(IDbConnection dbConnection, string sql, object param = null, IDbTransaction transaction = null);

        T ExecuteScalar<T>(IDbConnection dbConnection, string sql, object param = null, IDbTransaction transaction = null);
    }
}
