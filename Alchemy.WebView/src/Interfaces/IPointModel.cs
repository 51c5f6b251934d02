using Alchemy.WebView.Models;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// One content point with optional id and delay, text, audio, image and auto-advance.
/// </summary>
public interface IPointModel
{
    int? Id { get; set; }
    string Text { get; set; }
    string Audio { get; set; }
    ImageModel Image { get; set; }
    int? Delay { get; set; }

    bool AutoAdvance {get; set;}
}
