/*
 * Holds one question's text, its answer lists and grading flags, and the point and timing
 * containers for both the question and the feedback phase. The constructor creates every list and
 * container, so none starts null; the string fields and the two flags keep their defaults.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class QuestionData
{
    public QuestionData()
    {
        ShortAnswerList = new List<Answer1>();
        LongAnswerList = new List<Answer1>();
        QuestionPoints = new Points();
        QuestionTimes = new CCTimes();
        FeedbackPoints = new Points();
        FeedbackTimes = new CCTimes();
    }

    public string Question { get; set; }
    public Points QuestionPoints { get; set; }
    public CCTimes QuestionTimes { get; set; }
    public string FeedbackHowMany { get; set; }
    /// <summary>
    /// QuestionOBJ.GetCorrectAnswer reads this for the current try.
    /// </summary>
    public string CorrectAnwer { get; set; }
    public List<Answer1> ShortAnswerList { get; set; }
    public List<Answer1> LongAnswerList { get; set; }
    public Points FeedbackPoints { get; set; }
    public CCTimes FeedbackTimes { get; set; }
    public bool Feedback { get; set; }
    public bool Graded { get; set; }
}
