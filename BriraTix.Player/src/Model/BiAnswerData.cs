/*
 * Records one user's answer texts for a question, with correctness and grading flags.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Player.Model;

public class BiAnswerData : IBiAnswerData
{
    public BiAnswerData(int numoffeedbacks, bool graded)
    {
        // The array gets numoffeedbacks + 1 slots, so 4 feedbacks give indices 0 to 4, all
        // starting null.
        QAnswer = new string[numoffeedbacks + 1];
        IsGraded = graded;
    }

    public string QNum { get; set; }
    public bool IsCorrect { get; set; }
    public bool IsGraded { get; set; }
    public string[] QAnswer { get; set; }
}
