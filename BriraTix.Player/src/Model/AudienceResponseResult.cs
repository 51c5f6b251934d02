/*
 * Carries one audience response tally: a float value, the answer number and a WPF brush for
 * drawing it.
 */
using System.Windows.Media;
using BriraTix.Core.Interface;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace BriraTix.Player.Model;

public class AudienceResponseResult : IAudienceResponseResult
{
    public float AnswerValue { get; set; }
    public string AnswerNum { get; set; }
    public SolidColorBrush AnswerColor { get; set; }
}
