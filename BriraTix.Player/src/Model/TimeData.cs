/*
 * Wraps a single time value, kept as the raw string given.
 */
namespace BriraTix.Player.Model;

public class TimeData
{
    public TimeData(string t)
    {
        Time = t;
    }

    public string Time { get; set; }
}
