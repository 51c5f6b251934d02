/*
 * Normalizes script-call-done arguments. EO's ScriptCallDoneEventArgs is copied into a new
 * ScriptCallDoneEventArgsModel, a ScriptCallDoneEventArgsModel is stored as it is, and Call reads
 * the stored model.
 */
using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// This class allows either EventArgs to be passed into ContentViewer_ScriptCallDone from WebViewControl or
/// WebViewRemoteControl.
/// It neglects downcasting or debuggers get confused.
/// </summary>
public class ScriptCallDoneEventArgsType : EventArgs
{
    private readonly ScriptCallDoneEventArgsModel _scriptCallDoneEventArgsModel;

    /// <exception cref="ArgumentException"></exception>
    public ScriptCallDoneEventArgsType(EventArgs eventArgs)
    {
        // The path is chosen by exact simple type name. Unmatched names throw ArgumentException,
        // and a null argument throws at GetType.
        switch (eventArgs.GetType().Name)
        {
            case "ScriptCallDoneEventArgs":
                // The exception, result, script and tag are copied from EO's call into a new
                // ScriptCallModel at construction; the result and tag keep their original object
                // references.
                _scriptCallDoneEventArgsModel = new ScriptCallDoneEventArgsModel
                {
                    Call = new ScriptCallModel
                    {
                        Exception = (eventArgs as EO.WebBrowser.ScriptCallDoneEventArgs).Call.Exception,
                        Result = (eventArgs as EO.WebBrowser.ScriptCallDoneEventArgs).Call.Result,
                        Script = (eventArgs as EO.WebBrowser.ScriptCallDoneEventArgs).Call.Script,
                        Tag = (eventArgs as EO.WebBrowser.ScriptCallDoneEventArgs).Call.Tag
                    }
                };
                break;

            case "ScriptCallDoneEventArgsModel":
                // Held by reference, not copied.
                _scriptCallDoneEventArgsModel = eventArgs as ScriptCallDoneEventArgsModel;
                break;

            default:
                throw new ArgumentException("Argument must be ScriptCallDoneEventArgs or ScriptCallDoneEventArgsModel.");
        }
    }

    public ScriptCallModel Call => _scriptCallDoneEventArgsModel.Call;
}
