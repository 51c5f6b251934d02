/*
 * Wraps a list of TimeData entries, created empty so callers can add to it directly.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class CCTimes
{
    public CCTimes()
    {
        TimesList = new List<TimeData>();
    }
    public List<TimeData> TimesList { get; set; }
}
