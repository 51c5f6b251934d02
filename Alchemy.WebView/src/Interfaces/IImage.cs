namespace Alchemy.WebView.Interfaces;

/// <summary>
/// An image source with its alt text.
/// </summary>
public interface IImage
{
    string Src { get; set; }
    string Alt { get; set; }
}
