/*
 * One answer choice: its id, display and report text, optional audio and image, and delay and
 * auto-advance settings.
 */
using Alchemy.WebView.Models;

namespace Alchemy.WebView.Interfaces;

public interface IAnswer
{
    int AnswerId { get; set; }
    string DisplayText { get; set; }
    string ReportText { get; set; }
    string Audio { get; set; }
    ImageModel Image { get; set; }
    int Delay { get; set; }
    bool AutoAdvance { get; set; }
}
