using Alchemy.WebView.Models;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// Slide template data that carries a QuestionData.
/// </summary>
public interface IQuestionTemplateData
{
    QuestionData QuestionData { get; set; }
}
