/*
 * One numbered tool with template, hostess and video type strings, plus point and timing lists
 * created empty.
 */
namespace BriraTix.Player.Model;

public class Tool
{
    public Tool()
    {
        ToolPoints = new Points();
        ToolTimes = new CCTimes();
    }

    public string Num { get; set; }
    public string Template { get; set; }
    public string Hostess { get; set; }
    public string VideoType { get; set; }
    public Points ToolPoints { get; set; }
    public CCTimes ToolTimes { get; set; }
}
