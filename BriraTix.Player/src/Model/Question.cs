/*
 * One numbered question with its template and a QuestionData list, which QuestionOBJ indexes by
 * try number.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class Question
{
    public Question()
    {
        QuestionList = new List<QuestionData>();
    }

    public string Num { get; set; }
    public string Template { get; set; }
    public List<QuestionData> QuestionList { get; set; }
}
