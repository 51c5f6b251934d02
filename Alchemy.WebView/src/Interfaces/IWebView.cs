using EO.WebBrowser;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// Browser view surface used by the API, exposing the load, script and resource-handler operations
/// it needs.
/// </summary>
public interface IWebView
{
    #region Events

    /// <summary>
    /// A notification that some page load event has something interesting to say. Even though you can catch so many events here, in practice we would find the following information more useful (they indicate the loading state of the page):
    ///
    /// * LoadCommitted or LoadRestored event
    /// * LoadStopped or LoadFinished event
    /// * LoadFailed event (in case load fails)
    ///
    /// <p>
    /// You can call LoadEventArgs.Exception to get the exception thrown during loading process.
    /// </p>
    /// </summary>
    event System.EventHandler LoadCompleted;

    /// <summary>
    /// Event is fired when the webview is disposed.
    /// </summary>
    event System.EventHandler Closed;

    /// <summary>
    /// Used to intercept requests to open new windows. By default the Renderer asks the webview to create a new top-level window, which may in turn create a new WebView wrapper.
    /// </summary>
    event System.EventHandler NewWindow;

    /// <summary>
    /// Triggered when webpage load failed.
    /// </summary>
    event System.EventHandler LoadFailed;
    /// <summary>
    /// Raised when a queued script call finishes.
    /// </summary>
    event System.EventHandler ScriptCallDone;
    /// <summary>
    /// Raised for page console output, including script errors.
    /// </summary>
    event System.EventHandler ConsoleMessage;
    event System.EventHandler JSExtInvoke;
    event System.EventHandler BeforeContextMenu;
    event System.EventHandler NeedCredentials;

    #endregion Events

    #region Methods

    /// <summary>
    /// Blocks until the page has loaded, so script calls made afterwards can find page objects.
    /// </summary>
    void LoadUrlAndWait(string url);
    void RegisterResourceHandler(ResourceHandler handler);
    /// <summary>
    /// Returns whether the handler was registered and has now been removed.
    /// </summary>
    bool UnregisterResourceHandler(ResourceHandler handler);
    object GetDOMWindow();
    object EvalScript(string code);
    /// <summary>
    /// The throwOnError overload decides whether a script error throws or is swallowed.
    /// </summary>
    object EvalScript(string code, bool throwOnError);
    /// <summary>
    /// Queues code on the browser and returns at once; wait on the returned ScriptCall for its
    /// result.
    /// </summary>
    ScriptCall QueueScriptCall(EO.Base.Action code);
    #endregion
}
