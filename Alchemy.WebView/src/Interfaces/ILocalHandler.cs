using EO.WebBrowser;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// Serves matching local requests, mapping a local URL onto a local path, with a timeout.
/// </summary>
public interface ILocalHandler
{
    string LocalUrl { get; set; }
    string LocalPath { get; set; }
    int TimeOutInSeconds { get; }

    bool Match(Request request);
    void ProcessRequest(Request request, Response response);

    string GetFileName(string fullUrl);

}
