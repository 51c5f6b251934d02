using System;
using System.Collections.Generic;
using System.IO;
using Alchemy.WebView.Interfaces;
using EO.WebBrowser;

namespace Alchemy.WebView;

/// <summary>
/// Serves the page the files under LocalPath for the addresses that start with LocalUrl: the course
/// player's templates, the course folder and the fonts.
/// </summary>
public class LocalHandler : ResourceHandler, ILocalHandler
{
    private static readonly Dictionary<string, string> ContentTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        { ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "text/javascript" }, { ".css", "text/css" },
        { ".json", "application/json" }, { ".xml", "text/xml" }, { ".svg", "image/svg+xml" },
        { ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
        { ".mp3", "audio/mpeg" }, { ".mp4", "video/mp4" }, { ".vtt", "text/vtt" },
        { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" }
    };

    private readonly long _maxFileSize;

    /// <param name="maxFileSizeMb">The largest file served, in megabytes.</param>
    public LocalHandler(string localUrl, string localPath, int timeOutInSeconds, int maxFileSizeMb)
    {
        LocalUrl = localUrl;
        LocalPath = localPath;
        TimeOutInSeconds = timeOutInSeconds;
        _maxFileSize = maxFileSizeMb * 1024L * 1024L;
    }

    public string LocalUrl { get; set; }
    public string LocalPath { get; set; }
    public int TimeOutInSeconds { get; }

    public override bool Match(Request request) =>
        request.Url != null && request.Url.StartsWith(LocalUrl, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Writes the file to the response, or answers 404 when it is absent or larger than allowed.
    /// </summary>
    public override void ProcessRequest(Request request, Response response)
    {
        var file = new FileInfo(Path.Combine(LocalPath, GetFileName(request.Url)));
        if (!file.Exists || file.Length > _maxFileSize)
        {
            response.StatusCode = 404;
            return;
        }

        response.ContentType = ContentTypes.TryGetValue(file.Extension, out var type) ? type : "application/octet-stream";
        using var stream = file.OpenRead();
        stream.CopyTo(response.OutputStream);
    }

    /// <summary>
    /// The file's path under LocalPath: the address after LocalUrl, unescaped, without query or fragment.
    /// </summary>
    public string GetFileName(string fullUrl)
    {
        var name = fullUrl.Substring(LocalUrl.Length);
        var end = name.IndexOfAny(new[] { '?', '#' });
        if (end >= 0)
            name = name.Substring(0, end);
        return Uri.UnescapeDataString(name).Replace('/', Path.DirectorySeparatorChar);
    }
}
