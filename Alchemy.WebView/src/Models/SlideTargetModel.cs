/*
 * Names a destination as three strings: group, slide and transition.
 */
namespace Alchemy.WebView.Models;

public class SlideTargetModel
{
    public string Group { get; set; }

    public string Slide { get; set; }

    public string Transition { get; set; }
}
