/*
 * One question's answer record: its number, answer strings, and graded and correct flags.
 */
namespace BriraTix.Core.Interface;

public interface IBiAnswerData
{
    bool IsCorrect { get; set; }
    bool IsGraded { get; set; }
    string[] QAnswer { get; set; }
    string QNum { get; set; }
}
