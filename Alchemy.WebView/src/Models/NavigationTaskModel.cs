/*
 * A plain copy of a navigation task's error code, HTTP status, id and URL.
 */
namespace Alchemy.WebView.Models;

public class NavigationTaskModel
{
    public EO.WebBrowser.ErrorCode ErrorCode { get; set; }

    public int HttpStatusCode { get; set; }

    public int Id { get; set; }

    public string Url { get; set; }
}
