/*
 * Holds one answer's number and text; Delay starts at 0, Audio starts on and Type starts null.
 */
namespace BriraTix.Player.Model;

public class Answer1
{
    public Answer1(string n, string a)
    {
        Num = n;
        Ans = a;
        Delay = 0;
        Audio = true;
    }

    public string Num { get; set; }
    public string Ans { get; set; }
    public string Type { get; set; }
    public int Delay { get; set; }
    public bool Audio { get; set; }
}
