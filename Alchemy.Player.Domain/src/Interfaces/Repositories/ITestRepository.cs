/*
 * Looks up tests by course id and type, saves a batch of tests or one test within a caller's
 * connection and transaction, and deletes all.
 */
using System.Collections.Generic;
using System.Data;

namespace Alchemy.Player.Domain.Interfaces.Repositories
{
    public interface ITestRepository
    {
        bool TestExist(string courseId);

        Test GetTestByCourseIdAndCourseType(string testid, string coursetype);

        string GetTestTypeByCourseIdAndCourseType(string courseId, string courseType);

        /// <summary>
        /// Returns an int even though Test.Passing and Course.PassingPercentage are both held as
        /// strings.
        /// </summary>
        int GetTestPassingPercentageByCourseIdAndType(string courseId, string courseType);

        string GetLinkTestEvalFromDb(string testid, string type);

        void SaveTests(IEnumerable<Test> tests);

        void SaveTestUsingTransaction(Test test, IDbConnection connection, IDbTransaction transaction);

        void DeleteAll();
    }
}
