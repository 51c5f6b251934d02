// Plain stand-in for the event-argument and helper types of the commercial browser view (EO.WebBrowser):
// the members the web view bridge reads. The class names are the browser's own, since the bridge matches on them.
using System;
using System.Collections.Generic;

namespace EO.WebBrowser
{
    public enum ErrorCode
    {
        None,
        Failed
    }

    public enum ConsoleMessageSeverity
    {
        Info,
        Warning,
        Error
    }

    /// <summary>One navigation: its id, address and outcome.</summary>
    public class NavigationTask
    {
        public int ID { get; set; }
        public string Url { get; set; }
        public int HttpStatusCode { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public LoadCompletedEventArgs(NavigationTask task)
        {
            Task = task;
        }

        public NavigationTask Task { get; }
        public string Url => Task.Url;
        public int HttpStatusCode => Task.HttpStatusCode;
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public LoadFailedEventArgs(NavigationTask task, string errorMessage)
        {
            Task = task;
            ErrorMessage = errorMessage;
        }

        public NavigationTask Task { get; }
        public string Url => Task.Url;
        public int HttpStatusCode => Task.HttpStatusCode;
        public ErrorCode ErrorCode => Task.ErrorCode;
        public string ErrorMessage { get; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, ConsoleMessageSeverity severity, string source, int lineNumber)
        {
            Message = message;
            Severity = severity;
            Source = source;
            LineNumber = lineNumber;
        }

        public string Message { get; }
        public ConsoleMessageSeverity Severity { get; }
        public string Source { get; }
        public int LineNumber { get; }
    }

    /// <summary>A script call queued on the view; Exception is set when it failed.</summary>
    public class ScriptCall
    {
        public Exception Exception { get; set; }
        public object Result { get; set; }
        public string Script { get; set; }
        public object Tag { get; set; }
    }

    public class ScriptCallDoneEventArgs : EventArgs
    {
        public ScriptCallDoneEventArgs(ScriptCall call)
        {
            Call = call;
        }

        public ScriptCall Call { get; }
    }

    /// <summary>The page calling the host by function name; the host may set a return value.</summary>
    public class JSExtInvokeArgs : EventArgs
    {
        public JSExtInvokeArgs(string functionName, object[] arguments)
        {
            FunctionName = functionName;
            Arguments = arguments;
        }

        public string FunctionName { get; }
        public object[] Arguments { get; }
        public object ReturnValue { get; set; }
    }

    public class NewWindowEventArgs : EventArgs
    {
    }

    public class WebViewClosedEventArgs : EventArgs
    {
    }

    public class MenuItem
    {
        public string Text { get; set; }
    }

    public class Menu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
    }

    public class BeforeContextMenuEventArgs : EventArgs
    {
        public Menu Menu { get; } = new Menu();
    }

    public class NeedCredentialsEventArgs : EventArgs
    {
        public string UserName { get; private set; }
        public string Password { get; private set; }

        /// <summary>Goes on with the given credentials.</summary>
        public void Continue(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }
    }
}
