/*
 * One game question with its correct answer; a new entry starts unanswered, with zero delay and
 * audio on.
 */
namespace BriraTix.Player.Model;

public class GameData
{
    public GameData(string q, string a)
    {
        Question = q;
        CorrectAnswer = a;
        Answered = false;
        Delay = 0;
        Audio = true;
    }

    public string Question { get; set; }
    public string CorrectAnswer { get; set; }
    public bool Answered { get; set; }
    public int Delay { get; set; }
    public bool Audio { get; set; }
}
