using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// Contains data for the ConsoleMessage event.
/// </summary>
public class ConsoleMessageEventArgsModel : EventArgs
{
    /// <summary>
    /// Get the line number of the console message.
    /// </summary>
    public int LineNumber { get; set; }

    /// <summary>
    /// Get the console message text.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Get the console message severity level.
    /// </summary>
    public EO.WebBrowser.ConsoleMessageSeverity Severity { get; set; }

    /// <summary>
    /// Gets the source name of the console message.
    /// </summary>
    public string Source { get; set; }
}
