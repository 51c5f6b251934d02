/*
 * Saves answers within a caller's open connection and transaction, or deletes all of them.
 */
using System.Data;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IAnswerRepository
    {
        void SaveAnswerUsingTransaction(Answer answer, IDbConnection connection, IDbTransaction transaction);
        void DeleteAll();
    }
}
