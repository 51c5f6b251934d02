/*
 * Clears and inserts rows of the Questiontext table. The insert runs on a connection and
 * transaction supplied by the caller, so it can join a larger batch such as
 * TestRepository.SaveTests, while DeleteAll opens its own connection.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Dapper;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper;

public class QuestionRepository : IQuestionRepository
{
    private readonly IDatabaseConnectionProvider _databaseConnectionProvider;

    public QuestionRepository(IDatabaseConnectionProvider databaseConnectionProvider)
    {
        _databaseConnectionProvider = databaseConnectionProvider;
    }

    public void DeleteAll()
    {
        using var connection = _databaseConnectionProvider.GetDbConnection();
        connection.Execute("delete from Questiontext;");
    }

    /// <summary>
    /// Neither opens, commits nor rolls back, so the caller owns the connection and the
    /// transaction.
    /// </summary>
    public void SaveQuestionUsingTransaction(Questiontext question, IDbConnection connection, IDbTransaction transaction)
    {
        var sql =
            @"insert into Questiontext (QuestionID, TestID, Graded, QuestionType, QuestionNumber, Question, Correct) values(@QuestionID, @TestID, @Graded, @QuestionType, @QuestionNumber, @Question, @Correct);";

        connection.Execute(sql, new
        {
            question.QuestionID,
            question.TestID,
            question.Graded,
            question.QuestionType,
            question.QuestionNumber,
            question.Question,
            question.Correct,
        }, transaction);
    }
}
