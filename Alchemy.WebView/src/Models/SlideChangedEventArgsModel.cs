/*
 * Event data that carries a single SlideType value for a slide change.
 */
using System;

namespace Alchemy.WebView.Models;

public class SlideChangedEventArgsModel : EventArgs
{
    public SlideType SlideType { get; set; }
}
