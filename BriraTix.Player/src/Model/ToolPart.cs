/*
 * A numbered group of tools; TList starts as an empty list.
 */
using System.Collections.Generic;

namespace BriraTix.Player.Model;

public class ToolPart
{
    public ToolPart()
    {
        TList = new List<Tool>();
    }

    public string Num { get; set; }
    public List<Tool> TList { get; set; }
}
