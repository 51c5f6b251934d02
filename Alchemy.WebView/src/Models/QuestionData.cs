/*
 * Implements IQuestionData as a plain settable model.
 */
using Alchemy.WebView.Interfaces;
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class QuestionData : IQuestionData
{
    public string QuestionId { get; set; }
    public string QuestionGroupId { get; set; }
    public string QuestionType { get; set; }
    public bool Graded { get; set; }
    /// <summary>
    /// Zero means that no correct answer or feedback count has been set.
    /// </summary>
    public int CorrectAnswerId { get; set; } = 0;
    public int FeedbackNum { get; set; } = 0;
    public bool Feedback { get; set; }
    public string CorrectAnswerAudio { get; set; }
    /// <summary>
    /// Both lists start empty rather than null, so callers can add points and answers or loop over
    /// them right away.
    /// </summary>
    public List<PointModel> Points { get; set; } = new List<PointModel>();
    public List<AnswerModel> Answers { get; set; } = new List<AnswerModel>();
    public object OnFail { get; set; }
    public object OnPass { get; set; }
}
