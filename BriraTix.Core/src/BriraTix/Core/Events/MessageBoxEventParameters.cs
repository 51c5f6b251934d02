using System;
using System.Collections.Generic;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Events;

public class MessageBoxEventParameters
{
    /// <summary>
    /// The name of the 'from' module -- a name that represents
    /// the module that issued the request for a dialog box.
    /// </summary>
    public string WindowTitle { get; set; }

    /// <summary>
    /// The title of the message itself.
    /// </summary>
    public string MessageTitle { get; set; }

    /// <summary>
    /// The message text.
    /// </summary>
    public string MessageText { get; set; }

    /// <summary>
    /// The icon to use.
    /// </summary>
    public CustomMessageBoxIcon? MessageBoxIcon { get; set; }

    /// <summary>
    /// The window icon to use
    /// </summary>
    public CustomMessageBoxIcon? WindowIcon { get; set; }

    
    /// <summary>
    /// A dictionary mapping the resource path reference where
    /// the label may be found on the button to the  button parameter.
    /// 
    /// If no dictionary is provided, the default of an 'OK' button
    /// will be shown.
    /// </summary>
    public Dictionary<string, CustomMessageBoxResult> ButtonDefs { get; set; }

    /// <summary>
    /// An optional Action to allow the creating module to request
    /// an action associated with this message box completing.
    /// </summary>
    public Action<CustomMessageBoxResult?> OnCompleteAction { get; set; }
}
