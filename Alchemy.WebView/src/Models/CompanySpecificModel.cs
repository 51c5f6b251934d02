/*
 * Carries an id, text, a nav-hiding flag and attached QuestionData, exposed through
 * ICompanySpecificModel.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class CompanySpecificModel : ICompanySpecificModel
{
    public bool HideNav { get; set; }

    public string Id { get; set; }

    public string Text { get; set; }

    public QuestionData QuestionData { get; set; }
}
