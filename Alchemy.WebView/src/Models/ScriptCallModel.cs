/*
 * A snapshot of a script call: its script, result, tag and any exception.
 */
using System;

namespace Alchemy.WebView.Models;

public class ScriptCallModel
{
    public Exception Exception { get; set; }

    public object Result { get; set; }

    public string Script { get; set; }

    public object Tag { get; set; }
}
