/*
 * A plain pair of a formatted question label and the answer text for one incorrect response.
 */
namespace Alchemy.RealTimeFeedback.Model;

using BriraTix.Core.Interface;

public class MissedQuestion : IMissedQuestion
{
    public MissedQuestion(string question, string answer)
    {
        Question = question;
        Answer = answer;
    }


    public string Question { get; set; }
    public string Answer { get; set; }
}
