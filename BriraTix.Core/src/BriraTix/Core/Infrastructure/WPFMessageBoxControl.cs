/*
 * WPF control with no logic of its own; its look comes from a style keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace BriraTix.Core.Infrastructure;

public class WPFMessageBoxControl : Control
{
    static WPFMessageBoxControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(WPFMessageBoxControl),
            new FrameworkPropertyMetadata(typeof(WPFMessageBoxControl)));
    }
}
