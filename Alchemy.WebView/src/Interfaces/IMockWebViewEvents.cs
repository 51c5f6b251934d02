namespace Alchemy.WebView.Interfaces;

/// <summary>
/// The WebView events needed for load, script call, console and extension callbacks.
/// </summary>
public interface IMockWebViewEvents
{
    event System.EventHandler LoadCompleted;
    event System.EventHandler LoadFailed;
    event System.EventHandler ScriptCallDone;
    event System.EventHandler ConsoleMessage;
    event System.EventHandler JSExtInvoke;
}
