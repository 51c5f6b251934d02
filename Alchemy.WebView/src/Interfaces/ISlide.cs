namespace Alchemy.WebView.Interfaces;

/// <summary>
/// A slide's id, template, transition, intro flag and template data.
/// </summary>
public interface ISlide
{
    bool ShowIntro { get; set; }
    string Id { get; set; }
    string Template { get; set; }
    string Transition { get; set; }
    object TemplateData { get; set; }
}
