// Plain stand-in for the commercial Chromium browser view (EO.WebBrowser.WebView and its JSFunction and
// ThreadRunner). There is no renderer: no page is drawn and no script runs. A load goes through the
// registered resource handlers and reports how it went; a script evaluates to a function that, when
// invoked, is recorded in FunctionCalls. RaiseJSExtInvoke and RaiseConsoleMessage let a test play the page.
using System;
using System.Collections.Generic;

namespace EO.WebBrowser
{
    public class WebView : IDisposable
    {
        private readonly List<ResourceHandler> _handlers = new List<ResourceHandler>();
        private string _url;
        private int _taskId;

        public event EventHandler<LoadCompletedEventArgs> LoadCompleted;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;
        public event EventHandler<NewWindowEventArgs> NewWindow;
        public event EventHandler<WebViewClosedEventArgs> Closed;
        public event EventHandler<ScriptCallDoneEventArgs> ScriptCallDone;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<BeforeContextMenuEventArgs> BeforeContextMenu;
        public event EventHandler<NeedCredentialsEventArgs> NeedCredentials;
        public event EventHandler<JSExtInvokeArgs> JSExtInvoke;

        /// <summary>The page's address; setting it loads that page.</summary>
        public string Url
        {
            get => _url;
            set => LoadUrlAndWait(value);
        }

        /// <summary>The page functions the host called, by name, with their arguments, in call order.</summary>
        public List<(string Function, object[] Arguments)> FunctionCalls { get; } = new List<(string, object[])>();

        /// <summary>
        /// Loads the address through the first registered handler that matches it, then raises LoadCompleted
        /// (status 200) or LoadFailed. Nothing is fetched from the network: an address no handler serves fails.
        /// </summary>
        public void LoadUrlAndWait(string url)
        {
            _url = url;
            var task = new NavigationTask { ID = ++_taskId, Url = url };
            var request = new Request(url);
            var handler = _handlers.Find(h => h.Match(request));
            if (handler == null)
            {
                task.ErrorCode = ErrorCode.Failed;
                LoadFailed?.Invoke(this, new LoadFailedEventArgs(task, "No resource handler serves " + url));
                return;
            }

            var response = new Response();
            handler.ProcessRequest(request, response);
            task.HttpStatusCode = response.StatusCode;
            if (response.StatusCode == 200)
                LoadCompleted?.Invoke(this, new LoadCompletedEventArgs(task));
            else
            {
                task.ErrorCode = ErrorCode.Failed;
                LoadFailed?.Invoke(this, new LoadFailedEventArgs(task, "HTTP " + response.StatusCode));
            }
        }

        /// <summary>Shows the given markup in place of a page; the load always completes.</summary>
        public void LoadHtml(string html)
        {
            _url = "about:blank";
            LoadCompleted?.Invoke(this, new LoadCompletedEventArgs(new NavigationTask { ID = ++_taskId, Url = _url, HttpStatusCode = 200 }));
        }

        public void RegisterResourceHandler(ResourceHandler handler) => _handlers.Add(handler);

        public bool UnregisterResourceHandler(ResourceHandler handler) => _handlers.Remove(handler);

        /// <summary>There is no page, so there is no window object.</summary>
        public object GetDOMWindow() => null;

        /// <summary>Runs nothing: the script evaluates to a function of that name whose calls are recorded.</summary>
        public object EvalScript(string code) => new JSFunction(this, code);

        public object EvalScript(string code, bool throwOnError) => EvalScript(code);

        /// <summary>
        /// Runs the host code at once (there is no browser thread to queue it on) and raises ScriptCallDone
        /// with the call, holding the exception if the code threw.
        /// </summary>
        public ScriptCall QueueScriptCall(EO.Base.Action code)
        {
            var call = new ScriptCall();
            try
            {
                code();
            }
            catch (Exception ex)
            {
                call.Exception = ex;
            }

            ScriptCallDone?.Invoke(this, new ScriptCallDoneEventArgs(call));
            return call;
        }

        /// <summary>Plays the page calling the host through its extension function; returns the host's return value.</summary>
        public object RaiseJSExtInvoke(string functionName, params object[] arguments)
        {
            var args = new JSExtInvokeArgs(functionName, arguments);
            JSExtInvoke?.Invoke(this, args);
            return args.ReturnValue;
        }

        /// <summary>Plays the page writing to its console.</summary>
        public void RaiseConsoleMessage(string message, ConsoleMessageSeverity severity, string source = null, int lineNumber = 0)
        {
            ConsoleMessage?.Invoke(this, new ConsoleMessageEventArgs(message, severity, source, lineNumber));
        }

        public void Dispose()
        {
            _handlers.Clear();
            Closed?.Invoke(this, new WebViewClosedEventArgs());
        }
    }

    /// <summary>A page function as the host sees it; invoking it records the call on its view.</summary>
    public class JSFunction
    {
        private readonly WebView _view;
        private readonly string _name;

        internal JSFunction(WebView view, string name)
        {
            _view = view;
            _name = name;
        }

        /// <summary>Records the call; no script runs, so there is no result.</summary>
        public object Invoke(object thisArg, bool throwOnError, object[] args)
        {
            _view.FunctionCalls.Add((_name, args));
            return null;
        }
    }

    /// <summary>A browser thread for one-off views. The stand-in has none: Send runs on the caller's thread.</summary>
    public class ThreadRunner : IDisposable
    {
        public ThreadRunner(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public WebView CreateWebView() => new WebView();

        public object Send(Func<object> func) => func();

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
