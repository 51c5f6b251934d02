/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace BriraTix.ControlPanel.View;

public partial class ControlPanelShell : UserControl
{
    public ControlPanelShell()
    {
        InitializeComponent();
    }
}
