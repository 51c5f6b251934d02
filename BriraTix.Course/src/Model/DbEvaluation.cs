/*
 * Converts evaluations from the REST API into Test entities with nested Questiontext and Answer
 * records, then hands the whole list to the test repository in a single SaveTests call.
 * Evaluations are mapped in input order. Each question gets a running number within its
 * evaluation, and each answer is linked to its question by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class DbEvaluation : ObservableObject, IDbEvaluation
    {
        private readonly ITestRepository _testRepository;
        private readonly ICustomLogger _customLogger;

        public DbEvaluation(ITestRepository testRepository, ICustomLogger customLogger)
        {
            _testRepository = testRepository;
            _customLogger = customLogger;
        }

        /// <summary>
        /// A null sequence throws inside the try block, so it too is logged and rethrown.
        /// </summary>
        public void SaveToDb(IEnumerable<Alchemy.RestApi.Interfaces.IEvaluation> evaluationsFromRestApi)
        {
            try
            {
                var testList = new List<Test>();

                foreach (var evaluation in evaluationsFromRestApi)
                {
                    //Check for 0 sections, if 0, the evaluation is probably empty - don't create a test entry
                    if (evaluation.question_sections.Count > 0)
                    {
                        // The evaluation id, as text, becomes TestID and also keys every question
                        // of this test. Type is always "EVAL".
                        var s = new Test
                        {
                            TestID = evaluation.id.ToString(),
                            CourseID = evaluation.course.code,
                            Type = "EVAL"
                        };

                        testList.Add(s);

                        // Numbering runs across all sections of one evaluation and restarts at 1
                        // for the next evaluation. Example: sections of 3 and 2 questions give the
                        // numbers 1 to 5.
                        long questionNumberCounter = 1;
                        foreach (var section in evaluation.question_sections)
                        {
                            foreach (var question in section.questions)
                            {
                                var q = new Questiontext
                                {
                                    QuestionID = question.id.ToString(),
                                    Question = question.text,
                                    Correct = question.correct_answer.ToString(),
                                    QuestionType = question.type,
                                    Graded = question.graded.ToString(),
                                    TestID = s.TestID,
                                    QuestionNumber = questionNumberCounter
                                };

                                // Questions are attached to the test object, so they reach the
                                // repository only through it.
                                s.Questiontexts.Add(q);

                                questionNumberCounter++;

                                // Number takes the API answer id, not the answer's position, and
                                // QuestionID links the answer back to its question.
                                foreach (Answer answer in from answer in question.answers
                                                          let answer1 = new Answer
                                                          {
                                                              Number = answer.id,
                                                              TestAnswer = answer.text,
                                                              QuestionID = q.QuestionID
                                                          }
                                                          select answer1)
                                {
                                    q.Answers.Add(answer);
                                }
                            }
                        }
                    }
                }
                // Saved in one call; any exception is logged, nothing from this batch is
                // stored, and the exception is passed on.
                _testRepository.SaveTests(testList);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                // The bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
    }
}
