/*
 * Defines event data for course-state changes, plus a static helper that maps a state string onto
 * the CourseState enum.
 */
using System;
using Newtonsoft.Json;

namespace Alchemy.WebView.Models;

public class CourseStateEventArgsModel : EventArgs
{
    public CourseReportModel CourseReport { get; set; }

    public string CourseReportJson { get; set; }

    public SlideTargetModel SlideTarget { get; set; }

    public string SlideTargetJson { get; set; }

    public string TemplateName { get; set; }
}

public static class CourseStateModel
{
    public enum CourseState
    {
        playing,

        paused,

        stopped,

        skipped,

        complete,

        preparingQuestion,

        preparingGame,

        asking,

        graded,

        error,

        invalid
    };

    /// <summary>
    /// Parsing is case-sensitive. "paused" gives paused, while "Paused" and null land in the catch
    /// and give invalid. A numeric string such as "3" parses to skipped.
    /// </summary>
    public static CourseState GetStateFromString(string state)
    {
        try
        {
            return (CourseState)Enum.Parse(typeof(CourseState), state);
        }
        catch (Exception)
        {
            return CourseState.invalid;
        }
    }
}
