using Alchemy.WebView.Interfaces;
using EO.WebBrowser;

namespace Alchemy.WebView;

/// <summary>
/// Calls the page's script functions through the browser view, either at once or queued on the view.
/// </summary>
public class JsRunner : IJsRunner
{
    private readonly IWebView _webView;

    public JsRunner(IWebView webView)
    {
        _webView = webView;
    }

    /// <summary>
    /// Resolves parentObject + "." + jsMethodToCall, e.g. "controller.startCourse", and invokes it with the
    /// DOM window as its this value.
    /// </summary>
    public object InvokeJs(string jsMethodToCall, object[] args = null, string parentObject = "controller")
    {
        try
        {
            var window = _webView.GetDOMWindow();
            var func = (JSFunction)_webView.EvalScript(parentObject + "." + jsMethodToCall);
            return func.Invoke(window, true, args);
        }
        catch (System.Exception)
        {
            throw new System.Exception($"The function \"{jsMethodToCall}\" is invalid.");
        }
    }

    /// <summary>
    /// Queues the same call on the view and returns its handle; ScriptCallDone reports when it ran.
    /// </summary>
    public ScriptCall InvokeQueueScript(string jsMethodToCall, object[] args = null, string parentObject = "controller")
    {
        return _webView.QueueScriptCall(() => InvokeJs(jsMethodToCall, args, parentObject));
    }
}
