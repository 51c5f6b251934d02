/*
 * One timed caption cue: an id, a decimal time and text, exposed through ICue.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class CueModel : ICue
{
    public int Id { get; set; }

    public decimal Time { get; set; }

    public string Text { get; set; }
}
