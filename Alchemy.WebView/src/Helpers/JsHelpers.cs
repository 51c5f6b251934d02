/*
 * Calls JavaScript functions on a page hosted by an EO.WebBrowser WebView. InvokeJs evaluates
 * "parentObject.method" to get a JSFunction and invokes it with the DOM window as its receiver.
 * RunJsFromUrlInThreadrunner creates its own ThreadRunner and WebView, then inside a Send callback
 * loads the URL and calls InvokeJs. Console errors and exceptions from that callback are stored in
 * a shared message, which is thrown once Send returns.
 */
using EO.WebBrowser;

namespace Alchemy.WebView.Helpers;

public static class JsHelpers
{
    public static object InvokeJs(
        EO.WebBrowser.WebView webView,
        string jsMethodToCall,
        object[] args = null,
        string parentObject = "controller"
    )
    {
        try
        {
            var window = webView.GetDOMWindow();
            // With the defaults, jsMethodToCall "startCourse" evaluates "controller.startCourse";
            // if the result is not a function, the cast fails and is caught below.
            var func = (JSFunction)webView.EvalScript(parentObject + "." + jsMethodToCall);
            return func.Invoke(window, true, args);
        }
        catch (System.Exception)
        {
            // Any failure, including the cast, is replaced by an exception that names only the
            // method.
            throw new System.Exception($"The function \"{jsMethodToCall}\" is invalid.");
        }
    }

    public static object RunJsFromUrlInThreadrunner(
        string url,
        string methodname,
        string parentObject = "controller",
        object[] arguments = null,
        ResourceHandler handler = null
    )
    {
        // Set by the console handler or the catch inside Send; a non-empty value after Send marks
        // the run as failed.
        string message = null;
        using var trunner = new ThreadRunner("JavascriptRunner");
        try
        {
            using var webView = trunner.CreateWebView();
            var retVal = trunner.Send(() =>
            {
                try
                {
                    // Report exception in Javascript code
                    webView.ConsoleMessage += (object s, ConsoleMessageEventArgs e) =>
                    {
                        if (e.Severity == ConsoleMessageSeverity.Error)
                        {
                            message = "Threadrunner Javascript error:\n" + e.Message;
                            trunner.Stop();
                        }
                    };
                    // Registered before loading so that the page's own requests can reach the
                    // handler.
                    if (handler != null)
                        webView.RegisterResourceHandler(handler);
                    webView.LoadUrlAndWait(url);
                    return InvokeJs(webView, methodname, arguments, parentObject);
                }
                catch (System.Exception ex)
                {
                    message = ex.Message;
                    return null;
                }
            });

            // Errors inside the callback become a null result plus a message, so they are rethrown
            // here on the calling thread.
            if (!string.IsNullOrEmpty(message))
            {
                throw new System.Exception(message);
            }
            return retVal;
        }
        catch (System.Exception)
        {
            throw;
        }
    }
}
