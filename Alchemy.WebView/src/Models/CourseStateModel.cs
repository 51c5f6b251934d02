/*
 * The course player's state together with the slide it applies to and an event code.
 */
using Alchemy.WebView.Infrastructure;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;
public class CourseStateModel
{
    #region Relevant Course Events

    public enum CourseState
    {
        StoppedCourse,
        StoppingCourse,
        PausedCourse,
        PausingCourse,
        PlayingCourse,
        SkippingCourse,
        CourseComplete,
        PreparingQuestion,
        AskingQuestion,
        PreparingGameActivity,
        GameActivityInProgress,
        GetGameActivityResults,
        GameActivityComplete,
        QuestionComplete,
        PlaybackFailed
    }

    public string Id { get; set; }
    public CourseState State { get; set; }
    public ISlide Slide { get; set; }
    /// <summary>
    /// Defaults to 21, the position of courseState in ControllerEvents.
    /// </summary>
    public int EventCode { get; set; } = (int)ControllerEvents.courseState;

    #endregion Relevant Course Events
}
