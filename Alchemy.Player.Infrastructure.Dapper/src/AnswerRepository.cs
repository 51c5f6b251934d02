/*
 * Inserts and clears Answer table rows through Dapper, opening its own connection for the bulk
 * delete but using a caller's connection and transaction for inserts.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Dapper;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper;

public class AnswerRepository : IAnswerRepository
{
    // member variables
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;

    // constructors
    public AnswerRepository(IDatabaseConnectionProvider databaseConnectionProvider)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
    }

    // public methods

    public void DeleteAll()
    {
        // The provider's connection is disposed when this block ends.
        using (var connection = _databaseConnectionProvider.GetDbConnection())
        {
            connection.Execute("delete from Answer;");
        }
    }

    public void SaveAnswerUsingTransaction(Answer answer, IDbConnection connection, IDbTransaction transaction)
    {
        string query = "insert into Answer (Number, QuestionID, TestAnswer) values(@Number, @QuestionID, @TestAnswer);";
        // The anonymous object's property names match the @ parameters; the insert joins the
        // passed transaction, which this method never commits.
        connection.Execute(query, new { answer.Number, answer.QuestionID, answer.TestAnswer }, transaction);
    }
}
