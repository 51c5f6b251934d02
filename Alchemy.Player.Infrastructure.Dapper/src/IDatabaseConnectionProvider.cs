/*
 * Supplies database connections through one parameterless method.
 */
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper
{
    public interface IDatabaseConnectionProvider
    {
        IDbConnection GetDbConnection();
    }
}
