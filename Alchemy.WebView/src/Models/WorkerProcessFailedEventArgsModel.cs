using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// The EO WebBrowser is difficult to fully check for timeout errors without
/// also checking for network availability, because the resource handler is
/// hidden, receives data from another thread, and may not be accessible
/// from where the WebView is checked for loading.
/// It's much more convenient to have a property indicating errors that can
/// only occur on the worker process.
/// </summary>
public class WorkerProcessFailedEventArgsModel : EventArgs
{
    /// <summary>
    /// Exception raised on the worker process side.
    /// </summary>
    public Exception Exception { get; set; }
}
