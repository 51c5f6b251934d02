/*
 * WPF user control code-behind; all content comes from its XAML, loaded on construction.
 */
using System.Windows.Controls;

namespace BriraTix.Shell.Views;

public partial class HeaderView : UserControl
{
    public HeaderView()
    {
        InitializeComponent();
    }
}
