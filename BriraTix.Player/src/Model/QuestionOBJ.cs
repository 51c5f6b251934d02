/*
 * Holds the question parts together with the current question and try counters, all one-based.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;
public class QuestionOBJ
{
    public List<QuestionPart> QuestionDataList;

    public QuestionOBJ()
    {
        CurrentQNum = 1;
        CurrentTry = 1;
        NumOfQs = 0;
        QuestionDataList = new List<QuestionPart>();
    }

    public int CurrentQNum { get; set; }
    public int CurrentTry { get; set; }
    public int NumOfQs { get; set; }

    public string GetCorrectAnswer(int part, int question)
    {
        var tries = CurrentTry;
        // All indices are one-based. With CurrentTry 1, GetCorrectAnswer(1, 2) reads part 0,
        // question 1, entry 0; any value outside the lists throws ArgumentOutOfRangeException.
        return QuestionDataList[part - 1].QList[question - 1].QuestionList[tries - 1].CorrectAnwer;
    }
}
