/*
 * Company-specific slide content: id, text, a nav-hiding flag and question data.
 */
using Alchemy.WebView.Models;

namespace Alchemy.WebView.Interfaces;

public interface ICompanySpecificModel
{
    string Id { get; set; }
    string Text { get; set; }
    bool HideNav { get; set; }
    QuestionData QuestionData { get; set; }
}
