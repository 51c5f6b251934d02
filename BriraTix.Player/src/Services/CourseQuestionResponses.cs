using System.Collections.Generic;
using System.Linq;
using Alchemy.WebView.Models;
using BriraTix.Core.Interface;
using BriraTix.Player.Model;

namespace BriraTix.Player.Services
{
    /// <summary>
    /// Builds the audience response bars for the last question the page asked: one bar per answer,
    /// valued as the percentage of active learners whose latest attempt chose it. The bars' colour is
    /// the view's to choose.
    /// </summary>
    public class CourseQuestionResponses : ICourseQuestionResponses
    {
        public List<IAudienceResponseResult> GetAudienceResponseResults(CourseReportModel courseReport)
        {
            var results = new List<IAudienceResponseResult>();
            var question = courseReport?.ReportQuestionGroups?
                .SelectMany(g => g.ReportQuestions ?? new List<ReportQuestionModel>())
                .LastOrDefault(q => q.Asked == true);
            if (question?.Answers == null) return results;

            var activeUsers = (courseReport.Users ?? new List<UserModel>()).Where(u => u.Active != false).ToList();
            var chosen = activeUsers
                .Select(u => (u.UserAnswers ?? new List<UserAnswerModel>())
                    .SelectMany(a => a.Questions ?? new List<UserAnswerQuestionModel>())
                    .LastOrDefault(q => q.QuestionId == question.QuestionId)?.AnswerId)
                .ToList();

            for (var i = 0; i < question.Answers.Count; i++)
            {
                var answerId = question.Answers[i].AnswerId.ToString();
                var count = chosen.Count(a => a == answerId);
                results.Add(new AudienceResponseResult
                {
                    AnswerNum = (i + 1).ToString(),
                    AnswerValue = activeUsers.Count == 0 ? 0 : 100f * count / activeUsers.Count
                });
            }

            return results;
        }
    }
}
