using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// Settable copy of JSExtInvokeArgs. Setting ReturnValue here does not reach the browser.
/// </summary>
public class JsExtInvokeArgsModel : EventArgs
{
    /// <summary>
    /// Gets the arguments being passed to the JSEXT function.
    /// </summary>
    public object[] Arguments { get; set; }

    /// <summary>
    /// Get the name of the JSEXT function being invoked.
    /// </summary>
    public string FunctionName { get; set; }

    /// <summary>
    /// Get or set the return value of the member function.
    /// </summary>
    public object ReturnValue { get; set; }
}
