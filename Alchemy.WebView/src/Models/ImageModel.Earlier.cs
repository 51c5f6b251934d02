/*
 * An image reference with source and alt text, used by AnswerModel and PointModel.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class ImageModel : IImage
{
    public string Src { get; set; }

    public string Alt { get; set; }
}
