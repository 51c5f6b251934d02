using Alchemy.WebView.Models;
using System.Collections.Generic;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// Everything one question needs: ids, type, grading, correct answer, feedback settings, points,
/// answers, and pass and fail actions.
/// </summary>
public interface IQuestionData
{
    string QuestionId { get; set; }
    string QuestionGroupId { get; set; }
    string QuestionType { get; set; }
    bool Graded { get; set; }
    int CorrectAnswerId { get; set; }
    int FeedbackNum { get; set; }
    bool Feedback { get; set; }
    string CorrectAnswerAudio { get; set; }
    List<PointModel> Points { get; set; }
    List<AnswerModel> Answers { get; set; }
    /// <summary>
    /// Typed as object, so any shape of action data can be held.
    /// </summary>
    object OnFail { get; set; }
    object OnPass { get; set; }
}
