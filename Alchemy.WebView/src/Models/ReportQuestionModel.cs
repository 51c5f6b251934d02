/*
 * Report view of one question, mirroring the QuestionData fields and adding an Asked flag.
 */
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class ReportQuestionModel
{
    public List<AnswerModel> Answers { get; set; }

    public string CorrectAnswerAudio { get; set; }

    /// <summary>
    /// This is a string here, unlike the int CorrectAnswerId in QuestionData.
    /// </summary>
    public string CorrectAnswerId { get; set; }

    public bool Feedback { get; set; }

    public int FeedbackNum { get; set; }

    public bool Graded { get; set; }

    /// <summary>
    /// Nullable, so it can stay unset as well as hold true or false.
    /// </summary>
    public bool? Asked { get; set; }

    public List<PointModel> Points { get; set; }

    public string QuestionGroupId { get; set; }

    public string QuestionId { get; set; }

    public string QuestionType { get; set; }
}
