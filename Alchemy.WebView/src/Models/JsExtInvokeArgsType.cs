/*
 * Wraps JavaScript-extension invocation arguments so callers see one type. It accepts either EO's
 * JSExtInvokeArgs or a JsExtInvokeArgsModel and exposes the arguments, function name and return
 * value as read-only properties.
 */
using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// This class allows either EventArgs to be passed into myext whether from WebViewControl or
/// WebViewRemoteControl.
/// It neglects downcasting or debuggers get confused.
/// </summary>
public class JsExtInvokeArgsType : EventArgs
{
    private readonly JsExtInvokeArgsModel _jsExtInvokeArgsModel;

    /// <exception cref="ArgumentException"></exception>
    public JsExtInvokeArgsType(EventArgs eventArgs)
    {
        // Matching is on the exact simple type name. The EO case is spelled JSExt with a capital
        // S, and the model case is spelled JsExt.
        switch (eventArgs.GetType().Name)
        {
            case "JSExtInvokeArgs":
            {
                // These are direct casts, so a failed cast throws InvalidCastException instead of
                // yielding null. The values are captured once, at construction.
                _jsExtInvokeArgsModel = new JsExtInvokeArgsModel
                {
                    Arguments = (object[])((EO.WebBrowser.JSExtInvokeArgs)eventArgs).Arguments,
                    FunctionName = ((EO.WebBrowser.JSExtInvokeArgs)eventArgs).FunctionName,
                    ReturnValue = ((EO.WebBrowser.JSExtInvokeArgs)eventArgs).ReturnValue
                };
                return;
            }

            case "JsExtInvokeArgsModel":
                _jsExtInvokeArgsModel = eventArgs as JsExtInvokeArgsModel;
                return;

            default:
                throw new ArgumentException("Argument must be JSExtInvokeArgs or JsExtInvokeArgsModel");
        }
    }

    public object[] Arguments => _jsExtInvokeArgsModel.Arguments;

    public string FunctionName => _jsExtInvokeArgsModel.FunctionName;

    public object ReturnValue => _jsExtInvokeArgsModel.ReturnValue;
}
