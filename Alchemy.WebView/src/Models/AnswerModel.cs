/*
 * Holds one answer choice: its display and report text, audio, image, delay and auto-advance flag,
 * exposed through IAnswer.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class AnswerModel : IAnswer
{
    public int AnswerId { get; set; }

    public string DisplayText { get; set; }

    public string ReportText { get; set; }

    public string Audio { get; set; }

    public ImageModel Image { get; set; }

    public int Delay { get; set; }

    public bool AutoAdvance { get; set; }
}
