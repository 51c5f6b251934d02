/*
 * Reads and writes tests for courses, keyed by course ID and a test type of EVAL or TEST that is
 * derived from a course type string. Each lookup opens its own connection, and most of them
 * compare IDs and types without regard to case. The passing percentage comes from the Test table
 * for eval or test course types and otherwise from the course through the course repository,
 * falling back to 100. Saving writes each test, its questions and their answers through the
 * question and answer repositories on one shared transaction, so the whole set commits or rolls
 * back together.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using Dapper;
using System.Data;

namespace Alchemy.Player.Infrastructure.Dapper
{
    public class TestRepository : ITestRepository
    {
        private readonly ICourseRepository _courseRepository;
        private readonly IQuestionRepository _questionRepository;
        private readonly IAnswerRepository _answerRepository;
        private readonly IDatabaseConnectionProvider _databaseConnectionProvider;

        public TestRepository(
            IDatabaseConnectionProvider databaseConnectionProvider,
            ICourseRepository courseRepository, 
            IQuestionRepository questionRepository, 
            IAnswerRepository answerRepository)
        {
            _courseRepository = courseRepository;
            _questionRepository = questionRepository;
            _answerRepository = answerRepository;
            _databaseConnectionProvider = databaseConnectionProvider;
        }

        public Test? GetTestByCourseIdAndCourseType(string courseId, string coursetype)
        {
            // Any course type containing "-EVAL" in any case maps to EVAL and every other type to
            // TEST, so "abc-eval" gives "EVAL" and "Quiz" gives "TEST".
            string testType = coursetype.ToUpper().Contains("-EVAL") ? "EVAL" : "TEST";
            const string sql =
                "select t.TestID, t.Type from Test as t join Course as c on c.CourseID = t.CourseID where t.CourseID = @CourseID COLLATE nocase and t.Type = @TestType COLLATE nocase";
            using var connection = _databaseConnectionProvider.GetDbConnection();
            // The join requires the course row to exist, and null is returned when no test
            // matches.
            return connection.QueryFirstOrDefault<Test>(sql, new { CourseID = courseId, TestType = testType });
        }

        public string GetTestTypeByCourseIdAndCourseType(string courseId, string courseType)
        {
            string testType = courseType.ToUpper().Contains("-EVAL") ? "EVAL" : "TEST";
            const string sql =
                "select t.Type from Test as t join Course as c on c.CourseID = t.CourseID where t.CourseID = @CourseID COLLATE nocase and t.Type = @TestType COLLATE nocase";
            using var connection = _databaseConnectionProvider.GetDbConnection();
            // Because Type must equal testType ignoring case, a non-null result differs from
            // testType only in letter case. The result is null when no row matches.
            return connection.ExecuteScalar<string>(sql, new { CourseID = courseId, TestType = testType });
        }

        public int GetTestPassingPercentageByCourseIdAndType(string courseId, string courseType)
        {
            var result = string.Empty;
            // Here the check is for "EVAL" or "TEST" anywhere in the string, without the hyphen
            // used by the two methods above.
            if (courseType.IndexOf("EVAL", StringComparison.InvariantCultureIgnoreCase) >= 0
                || courseType.IndexOf("TEST", StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                // EVAL wins when both words appear, so "TEST-EVAL" gives EVAL and "pretest" gives
                // TEST.
                var testType = courseType.IndexOf("EVAL", StringComparison.InvariantCultureIgnoreCase) >= 0 ? "EVAL" : "TEST";
                using (var connection = _databaseConnectionProvider.GetDbConnection())
                {
                    result = connection.ExecuteScalar<string>("select t.Passing from Course as c join Test as t on c.CourseID = t.CourseID where c.CourseID = @CourseID COLLATE nocase and t.Type = @TestType COLLATE nocase limit 1;", new { CourseID = courseId, TestType = testType });
                }
            }
            else
            {
                // BUILTIN course types look the course up by ID prefix, and all other types use
                // the exact ID.
                var course = courseType.Equals("BUILTIN", StringComparison.InvariantCultureIgnoreCase) ? _courseRepository.GetCourseIdStartsWith(courseId) : _courseRepository.GetCourse(courseId);

                if (course != null)
                {
                    result = course.PassingPercentage;
                }
            }

            // A missing course, null, empty text or non-integer text such as "80%" or "75.5" all
            // yield 100, while "80" yields 80.
            if (string.IsNullOrEmpty(result) || !int.TryParse(result, out var output))
            {
                return 100;
            }

            return output;
        }

        /// <summary>
        /// Check if the given course by id has a test.
        /// </summary>
        /// <param name="courseId">The course id of the course to check for a test.</param>
        /// <returns>True if it has one otherwise false.</returns>
        public bool TestExist(string courseId)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // Unlike the other lookups, this query neither joins Course nor uses COLLATE
                // nocase, so any Test row with exactly this CourseID counts.
                var output = connection.ExecuteScalar<string>("select CourseID from Test where CourseID = @CourseID", new { CourseID = courseId });

                // If the output is empty the course does not have a test.
                return !string.IsNullOrEmpty(output);
            }
        }

        public string GetLinkTestEvalFromDb(string testid, string type)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // The testid argument is matched against the course ID, and the result is the
                // TestID of the first test of the given type, or an empty string when none exists.
                var output = connection.ExecuteScalar<string>("select t.TestID from Course as c join Test as t on c.CourseID = t.CourseID where c.CourseID = @TestID COLLATE NOCASE and t.Type = @TestType COLLATE NOCASE limit 1", new { TestID = testid, TestType = type });

                return string.IsNullOrEmpty(output) ? string.Empty : output;
            }
        }

        public void SaveTests(IEnumerable<Test> tests)
        {
            using (var connection = _databaseConnectionProvider.GetDbConnection())
            {
                // Opened explicitly because BeginTransaction needs an open connection.
                connection.Open();

                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var test in tests)
                        {
                            SaveTestUsingTransaction(test, connection, transaction);
                            // Each test is written before its questions, and each question before
                            // its answers.
                            foreach (var question in test.Questiontexts)
                            {
                                _questionRepository.SaveQuestionUsingTransaction(question, connection, transaction);
                                foreach (var answer in question.Answers)
                                {
                                    _answerRepository.SaveAnswerUsingTransaction(answer, connection, transaction);
                                }
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        // Rollback discards every test written in this call, not only the failing
                        // one, and the exception is rethrown without logging.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one Test row on the caller's connection and transaction without committing.
        /// </summary>
        public void SaveTestUsingTransaction(Test test, IDbConnection connection, IDbTransaction transaction)
        {
            var sql =
                @"insert into Test (TestID, Type, Passing, CourseID, AnswerTime, Associations) values(@TestID, @Type, @Passing, @CourseID, @AnswerTime, @Associations);";

            connection.Execute(sql, new
            {
                test.TestID,
                test.Type,
                test.Passing,
                test.CourseID,
                test.AnswerTime,
                test.Associations,
            }, transaction);
        }

        public void DeleteAll()
        {
            using var connection = _databaseConnectionProvider.GetDbConnection();
            // The statement names only Test, so questions are cleared through
            // QuestionRepository.DeleteAll.
            connection.Execute("delete from Test;");
        }
    }
}
