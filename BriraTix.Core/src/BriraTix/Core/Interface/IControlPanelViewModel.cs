/*
 * Control-panel view-model contract exposing its icons as WPF Button instances.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace BriraTix.Core.Interface;

public interface IControlPanelViewModel
{
    List<Button> Icons { get; }
}
