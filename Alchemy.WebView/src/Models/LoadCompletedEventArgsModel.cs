/*
 * Event data for a finished page load: the HTTP status, the navigation task and the URL.
 */
using System;

namespace Alchemy.WebView.Models;

public class LoadCompletedEventArgsModel : EventArgs
{
    public int HttpStatusCode { get; set; }

    public NavigationTaskModel Task { get; set; }

    public string Url { get; set; }
}
