/*
 * Wraps an EO browser WebView behind IWebView. The constructor subscribes to nine EO events. Each
 * private handler re-raises the matching public event with the same sender and the original EO
 * argument object, typed only as EventArgs. Subscribers therefore receive the EO arguments and can
 * hand them to the *EventArgsType wrappers, which accept those EO types by name. The remaining
 * methods pass straight through to the wrapped WebView.
 */
using System;
using Alchemy.WebView.Interfaces;

namespace Alchemy.WebView;

public class WebViewFacade : IWebView
{
    private readonly EO.WebBrowser.WebView _webView;

    public event EventHandler LoadCompleted;

    public event EventHandler LoadFailed;

    public event EventHandler ScriptCallDone;

    public event EventHandler ConsoleMessage;

    public event EventHandler Closed;

    public event EventHandler NewWindow;

    public event EventHandler JSExtInvoke;

    public event EventHandler BeforeContextMenu;

    public event EventHandler NeedCredentials;

    /// <summary>
    /// Handlers are attached here, once per facade. The EO view must be non-null, or the first
    /// subscription throws NullReferenceException.
    /// </summary>
    public WebViewFacade(EO.WebBrowser.WebView webView)
    {
        _webView = webView;
        _webView.LoadCompleted += WebView_LoadCompleted;
        _webView.NewWindow += _webView_NewWindow;
        _webView.Closed += WebView_Closed;
        _webView.LoadFailed += WebView_LoadFailed;
        _webView.ScriptCallDone += WebView_ScriptCallDone;
        _webView.ConsoleMessage += WebView_ConsoleMessage;
        _webView.BeforeContextMenu += WebView_BeforeContextMenu;
        _webView.NeedCredentials += WebView_NeedCredentials;
        _webView.JSExtInvoke += WebView_JSExtInvoke;
    }

    private void _webView_NewWindow(object sender, EO.WebBrowser.NewWindowEventArgs e)
    {
        // The null-conditional call drops the event when nothing is subscribed. The sender passed
        // on is EO's sender, not this facade.
        NewWindow?.Invoke(sender, e);
    }

    void WebView_Closed(object sender, EO.WebBrowser.WebViewClosedEventArgs e)
    {
        Closed?.Invoke(sender, e);
    }

    void WebView_NeedCredentials(object sender, EO.WebBrowser.NeedCredentialsEventArgs e)
    {
        NeedCredentials?.Invoke(sender, e);
    }

    void WebView_BeforeContextMenu(object sender, EO.WebBrowser.BeforeContextMenuEventArgs e)
    {
        BeforeContextMenu?.Invoke(sender, e);
    }

    void WebView_ConsoleMessage(object sender, EO.WebBrowser.ConsoleMessageEventArgs e)
    {
        ConsoleMessage?.Invoke(sender, e);
    }

    void WebView_ScriptCallDone(object sender, EO.WebBrowser.ScriptCallDoneEventArgs e)
    {
        ScriptCallDone?.Invoke(sender, e);
    }

    void WebView_LoadFailed(object sender, EO.WebBrowser.LoadFailedEventArgs e)
    {
        LoadFailed?.Invoke(sender, e);
    }

    void WebView_LoadCompleted(object sender, EO.WebBrowser.LoadCompletedEventArgs e)
    {
        LoadCompleted?.Invoke(sender, e);
    }

    void WebView_JSExtInvoke(object sender, EO.WebBrowser.JSExtInvokeArgs e)
    {
        // The same EO argument object is forwarded, so anything a subscriber sets on it is set on
        // the object that EO raised.
        JSExtInvoke?.Invoke(sender, e);
    }

    public void LoadUrlAndWait(string url) => _webView.LoadUrlAndWait(url);

    public void RegisterResourceHandler(EO.WebBrowser.ResourceHandler handler) => _webView.RegisterResourceHandler(handler);

    public bool UnregisterResourceHandler(EO.WebBrowser.ResourceHandler handler) => _webView.UnregisterResourceHandler(handler);

    public object GetDOMWindow() => _webView.GetDOMWindow();

    public object EvalScript(string code) => _webView.EvalScript(code);

    /// <summary>
    /// Forwards the throwOnError flag to EO along with the code.
    /// </summary>
    public object EvalScript(string code, bool throwOnError) => _webView.EvalScript(code, throwOnError);

    public EO.WebBrowser.ScriptCall QueueScriptCall(EO.Base.Action code) => _webView.QueueScriptCall(code);
}
