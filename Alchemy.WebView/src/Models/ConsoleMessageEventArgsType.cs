/*
 * Normalizes console-message event arguments into one read-only shape. The constructor accepts
 * either the EO browser's ConsoleMessageEventArgs or a ConsoleMessageEventArgsModel and keeps a
 * ConsoleMessageEventArgsModel, which the four properties read from.
 */
using System;

namespace Alchemy.WebView.Models;

/// <summary>
/// This class allows either EventArgs to be passed into myext whether from WebViewControl or
/// WebViewRemoteControl.
/// It neglects downcasting or debuggers get confused.
/// </summary>
public class ConsoleMessageEventArgsType : EventArgs
{
    private readonly ConsoleMessageEventArgsModel _consoleMessageEventArgsModel;

    /// <exception cref="ArgumentException"></exception>
    public ConsoleMessageEventArgsType(EventArgs eventArgs)
    {
        // The path is chosen by exact simple type name, so a subclass with another name falls to
        // default and throws; a null argument fails at GetType before the switch is reached.
        switch (eventArgs.GetType().Name)
        {
            case "ConsoleMessageEventArgs":
                // Values are copied once here, and afterward the wrapper never reads the EO object
                // again.
                _consoleMessageEventArgsModel = new ConsoleMessageEventArgsModel
                {
                    LineNumber = (eventArgs as EO.WebBrowser.ConsoleMessageEventArgs).LineNumber,
                    Message = (eventArgs as EO.WebBrowser.ConsoleMessageEventArgs).Message,
                    Severity = (eventArgs as EO.WebBrowser.ConsoleMessageEventArgs).Severity,
                    Source = (eventArgs as EO.WebBrowser.ConsoleMessageEventArgs).Source
                };
                break;

            case "ConsoleMessageEventArgsModel":
                // The given model is kept by reference, so later edits to it show through these
                // properties.
                _consoleMessageEventArgsModel = eventArgs as ConsoleMessageEventArgsModel;
                break;

            default:
                throw new ArgumentException("Argument must be ConsoleMessageEventArgs or ConsoleMessageEventArgsModel.");
        }
    }

    public int LineNumber => _consoleMessageEventArgsModel.LineNumber;

    public string Message => _consoleMessageEventArgsModel.Message;

    public EO.WebBrowser.ConsoleMessageSeverity Severity => _consoleMessageEventArgsModel.Severity;

    public string Source => _consoleMessageEventArgsModel.Source;
}
