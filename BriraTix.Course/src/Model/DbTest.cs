/*
 * Converts tests from the REST API into Test rows with numbered questions and their answers, then
 * saves the whole batch in one repository call. Tests with no question sections are skipped, and
 * no existing rows are deleted here before saving.
 */
using System;
using System.Collections.Generic;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Alchemy.RestApi.Interfaces;


namespace BriraTix.Course.Model
{
    public class DbTest : ObservableObject, IDbTest
    {
        private readonly ITestRepository _testRepository;
        private readonly ICustomLogger _customLogger;

        public DbTest(ITestRepository testRepository, ICustomLogger customLogger)
        {
            _testRepository = testRepository;
            _customLogger = customLogger;
        }

        public void SaveToDb(IEnumerable<ITest> testsFromRestApi)
        {
            try
            {
                var tests = new List<Test>();

                foreach (ITest testFromRestApi in testsFromRestApi)
                {
                    // A test whose sections exist but hold no questions is still saved, just with
                    // no question texts.
                    if (testFromRestApi.question_sections.Count == 0)
                        continue;

                    // Ids and the passing percent are stored as strings, and every test gets the
                    // fixed Type "TEST"; CourseID holds the course code, not its id.
                    var test = new Test()
                    {
                        TestID = testFromRestApi.id.ToString(),
                        CourseID = testFromRestApi.course.code,
                        Type = "TEST",
                        Passing = testFromRestApi.passing_percent.ToString()
                    };

                    // Numbering runs across all sections of one test and restarts at 1 for the
                    // next test, e.g. sections of 3 and 2 questions give numbers 1 to 5.
                    long questionCounter = 1;

                    foreach (var questionSection in testFromRestApi.question_sections)
                    {
                        foreach (var question in questionSection.questions)
                        {
                            var questionText = new Questiontext
                            {
                                QuestionID = question.id.ToString(),
                                Question = question.text,
                                Correct = question.correct_answer.ToString(),
                                QuestionType = question.type,
                                Graded = question.graded.ToString(),
                                TestID = test.TestID,
                                QuestionNumber = questionCounter
                            };
                            // Question texts hang off the test and answers off the question text,
                            // so the single SaveTests call carries the whole tree.
                            test.Questiontexts.Add(questionText);

                            questionCounter++;

                            foreach (var answer in question.answers)
                            {

                                // Answers are linked by the question's string id, and Number takes
                                // the answer's REST id.
                                var dbAnswer = new Answer()
                                {
                                    QuestionID = questionText.QuestionID,
                                    Number = answer.id,
                                    TestAnswer = answer.text
                                };

                                questionText.Answers.Add(dbAnswer);
                            }
                        }
                    }

                    tests.Add(test);
                }
                // Saved only after every test converts; any exception is logged, nothing from
                // this batch is saved, and the exception is passed on.
                _testRepository.SaveTests(tests);
            }
            catch (Exception e) { _customLogger.LogException(e); throw; }
        }
    }
}
