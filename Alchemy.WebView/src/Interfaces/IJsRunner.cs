using EO.WebBrowser;

namespace Alchemy.WebView.Interfaces;

/// <summary>
/// Calls a function on a page object, either directly returning its result or queued as a
/// ScriptCall.
/// </summary>
public interface IJsRunner
{
    object InvokeJs(string jsMethodToCall, object[] args = null, string parentObject = "controller");

    ScriptCall InvokeQueueScript(string jsMethodToCall, object[] args = null, string parentObject = "controller");
}
