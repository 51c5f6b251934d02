/*
 * Event data that holds the finished script call as a ScriptCallModel.
 */
using System;

namespace Alchemy.WebView.Models;

public class ScriptCallDoneEventArgsModel : EventArgs
{
    public ScriptCallModel Call { get; set; }
}
