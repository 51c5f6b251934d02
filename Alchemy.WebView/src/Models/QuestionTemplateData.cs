/*
 * Wraps a single QuestionData instance behind the IQuestionTemplateData interface.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class QuestionTemplateData : IQuestionTemplateData
{
    public QuestionData QuestionData { get; set; }
}
