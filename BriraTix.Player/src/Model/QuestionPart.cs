/*
 * A numbered group of questions; QList starts empty, and QuestionOBJ indexes it one-based.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class QuestionPart
{
    public QuestionPart()
    {
        QList = new List<Question>();
    }

    public string Num { get; set; }
    public List<Question> QList { get; set; }
}
