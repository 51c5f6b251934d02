/*
 * Saves a Questiontext within a caller's connection and transaction, like the answer and test
 * repositories, or deletes all.
 */
using System.Data;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface IQuestionRepository
    {
        void SaveQuestionUsingTransaction(Questiontext question, IDbConnection connection, IDbTransaction transaction);
        void DeleteAll();
    }
}
