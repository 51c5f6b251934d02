using System;
using System.Collections.Generic;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.WebView.Helpers;
using Alchemy.WebView.Models;
using BriraTix.Core.Interface;

namespace BriraTix.Player.Services
{
    /// <summary>
    /// Turns a test or evaluation as the database holds it (course, test, questions and answers) into
    /// the course data the course player page loads: one group with one question slide per question,
    /// each question its own question group, so the training record names each answer by question id.
    /// </summary>
    public class CourseData : ICourseData
    {
        public string GetTestEvalCourseData(Course testEvalData, string testType)
        {
            // The test of the wanted type (TEST or EVAL); a course with one test uses that one.
            var test = testEvalData.Tests.FirstOrDefault(t => string.Equals(t.Type, testType, StringComparison.InvariantCultureIgnoreCase))
                       ?? testEvalData.Tests.FirstOrDefault();
            var group = new GroupModel { Id = test?.TestID, Name = testEvalData.Name };

            if (test != null)
            {
                foreach (var question in test.Questiontexts.OrderBy(q => q.QuestionNumber))
                {
                    bool.TryParse(question.Graded, out var graded);
                    int.TryParse(question.Correct, out var correct);
                    var data = new QuestionData
                    {
                        QuestionId = question.QuestionID,
                        QuestionGroupId = question.QuestionID,
                        QuestionType = question.QuestionType,
                        Graded = graded,
                        CorrectAnswerId = correct,
                        Points = new List<PointModel> { new PointModel { Text = question.Question } },
                        Answers = question.Answers.OrderBy(a => a.Number).Select(a => new AnswerModel
                        {
                            AnswerId = (int)(a.Number ?? a.AnswerID),
                            DisplayText = a.TestAnswer,
                            ReportText = a.TestAnswer
                        }).ToList()
                    };
                    group.Slides.Add(new SlideModel
                    {
                        Id = question.QuestionID,
                        Template = "QuestionV1",
                        TemplateData = new QuestionTemplateData { QuestionData = data },
                        SlideType = SlideType.Question
                    });
                }
            }

            int.TryParse(test?.Passing ?? testEvalData.PassingPercentage, out var passing);
            var courseData = new CourseDataModel
            {
                Code = testEvalData.CourseID,
                Name = testEvalData.Name,
                Version = testEvalData.Version,
                Locale = testEvalData.Locales,
                PassingPercentage = passing,
                Groups = new List<GroupModel> { group }
            };
            return JsonHelpers.Serialize(courseData);
        }
    }
}
