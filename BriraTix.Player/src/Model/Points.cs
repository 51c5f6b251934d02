/*
 * A video type plus a list of PointData, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class Points
{
    public Points()
    {
        PointsList = new List<PointData>();
    }

    public string VideoType { get; set; }
    public List<PointData> PointsList { get; set; }
}
