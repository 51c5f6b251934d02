/*
 * A slide definition with an id, template, transition, intro flag and untyped template data,
 * implementing ISlide.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public partial class SlideModel : ISlide
{
    public bool ShowIntro { get; set; }

    public string Id { get; set; }

    public string Template { get; set; }

    public string Transition { get; set; }

    public object TemplateData { get; set; }
}
