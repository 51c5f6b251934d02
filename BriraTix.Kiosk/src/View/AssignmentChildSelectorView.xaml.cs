/*
 * Hosts the child-assignment picker. The constructor sets the injected view model as the data
 * context before loading the markup, and the wheel handler scrolls the sender itself.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Interface;
using BriraTix.Kiosk.ViewModel;
using Prism.Ioc;

namespace BriraTix.Kiosk.View;

/// <summary>
///     Interaction logic for AssignmentChildSelectorView.xaml
/// </summary>
public partial class AssignmentChildSelectorView
{
    public AssignmentChildSelectorView(AssignmentChildSelectorViewModel vm)
    {
        DataContext = vm;
        InitializeComponent();
    }

    private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var scrollViewer = (ScrollViewer)sender;
        // Delta is positive when the wheel turns away from the user, so subtracting it scrolls up:
        // a Delta of 120 moves the offset from 300 to 180.
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
        // Marking the event handled keeps the normal wheel handling from scrolling the viewer a
        // second time.
        e.Handled = true;
    }
}
