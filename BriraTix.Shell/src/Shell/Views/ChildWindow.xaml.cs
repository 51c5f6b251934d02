/*
 * WPF window code-behind; the constructor only loads the layout declared in the XAML.
 */
using System.Windows;

namespace BriraTix.Shell.Views;

public partial class ChildWindow : Window
{
    public ChildWindow()
    {
        InitializeComponent();
    }
}
