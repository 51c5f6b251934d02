/*
 * Describes one question: its ids and type, grading and feedback settings, correct answer id and
 * audio, point items and answer choices.
 */
using System.Collections.Generic;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class QuestionData : IQuestionData
{
    public string QuestionId { get; set;}

    public string QuestionGroupId { get; set; }

    public string QuestionType { get; set; }

    public bool Graded { get; set; }

    public int CorrectAnswerId { get; set; }

    public int FeedbackNum { get; set; }

    public bool Feedback { get; set; }

    public string CorrectAnswerAudio { get; set; }

    public List<PointModel> Points { get; set; }

    public List<AnswerModel> Answers { get; set; }

    /// <summary>
    /// OnFail and OnPass are typed as object, so consumers must check the runtime type before using
    /// them.
    /// </summary>
    public object OnFail { get; set; }

    public object OnPass { get; set; }
}
