/*
 * IImage with an added Type.
 */
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView.Models;

public class ImageModel : IImage
{
    public string Type { get; set; }

    public string Src { get; set; }
    public string Alt { get; set; }
}
