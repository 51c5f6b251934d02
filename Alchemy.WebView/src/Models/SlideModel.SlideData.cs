/*
 * Slide data models for auto-capture answers, interaction settings and info panels, plus
 * SlideModel's flags for first question and slide type.
 */
using System.Collections.Generic;

namespace Alchemy.WebView.Models;

public class AutoCaptureAnswerModel
{
    public int AnswerId { get; set; }
}

public class AutoCapture
{
    /// <summary>
    /// Capture starts at this question id and adds NumberToAdd answers.
    /// </summary>
    public int StartingQuestionId { get; set; }
    public List<AutoCaptureAnswerModel> Answers { get; set; }
    public int NumberToAdd { get; set; }
    public bool Complete { get; set; }
}
public class InteractSlideData
{
    public AutoCapture AutoCapture { get; set; }
    public List<string> Allowed { get; set; }
}
public class InfoPanelModel
{
    public string Alt { get; set; }
    public string Audio { get; set; }
    public string Backdrop { get; set; }
    public string Class { get; set; }
    /// <summary>
    /// Nullable, so an unset value can be told apart from false.
    /// </summary>
    public bool? Icon { get; set; }
    public string InteractionAudioAlias { get; set; }
    public string Message { get; set; }
    public string Src { get; set; }
}
public partial class SlideModel
{
    public bool? FirstQuestion { get; set; }
    /// <summary>
    /// Slides count as Other unless marked Question or Game.
    /// </summary>
    public SlideType SlideType { get; set; } = SlideType.Other;
}

public enum SlideType
{
    Question,
    Game,
    Other
}
