/*
 * A timed cue with an id, a decimal time and text.
 */
namespace Alchemy.WebView.Interfaces;

public interface ICue
{
    int Id { get; set; }
    decimal Time { get; set; }
    string Text { get; set; }
}
