/*
 * Event data for a failed load: the EO error code and message, the HTTP status, the navigation
 * task and the URL.
 */
using System;

namespace Alchemy.WebView.Models;

public class LoadFailedEventArgsModel : EventArgs
{
    public EO.WebBrowser.ErrorCode ErrorCode { get; set; }

    public string ErrorMessage { get; set; }

    public int HttpStatusCode { get; set; }

    public NavigationTaskModel Task { get; set; }

    public string Url { get; set; }
}
