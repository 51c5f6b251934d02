/*
 * One user's answers for a question group, listed per question.
 */
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class UserAnswerModel
{
    public string QuestionGroupId { get; set; }

    public List<UserAnswerQuestionModel> Questions { get; set; }
}
