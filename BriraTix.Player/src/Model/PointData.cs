/*
 * One point entry with its text; Delay starts at 0, while Audio and Advance start true.
 */
namespace BriraTix.Player.Model;

public class PointData
{
    public PointData(string p)
    {
        Point = p;
        Delay = 0;
        Audio = true;
        Advance = true;
    }

    public string Point { get; set; }
    public int Delay { get; set; }
    public bool Audio { get; set; }
    public bool Advance { get; set; }
}
