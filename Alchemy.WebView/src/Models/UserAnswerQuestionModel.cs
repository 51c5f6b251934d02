/*
 * A single answer attempt: the question and answer ids, the response time and whether it was
 * correct.
 */
namespace Alchemy.WebView.Models;

public class UserAnswerQuestionModel
{
    public string Attempt { get; set; }

    public string QuestionId { get; set; }

    public string AnswerId { get; set; }

    public double ResponseTime { get; set; }

    public bool Correct { get; set; }
}
