/*
 * One answer's numeric value, label and display brush for audience response results.
 */
using System.Windows.Media;

namespace BriraTix.Core.Interface;

public interface IAudienceResponseResult
{
    float AnswerValue { get; set; }
    string AnswerNum { get; set; }
    SolidColorBrush AnswerColor { get; set; }
}
