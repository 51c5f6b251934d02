/*
 * One point item with text, audio and an image. Id and delay are nullable, so an absent value
 * stays null.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class PointModel : IPointModel
{
    public int? Id { get; set; }

    public string Text { get; set; }

    public string Audio { get; set; }

    public ImageModel Image { get; set; }

    public int? Delay { get; set; }

    public bool AutoAdvance { get; set; }
}
