/*
 * Uses the injected view model as DataContext and scrolls a ScrollViewer directly from preview
 * wheel events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for LpChildSelectorView.xaml
    /// </summary>
    public partial class LpChildSelectorView
    {
        public LpChildSelectorView(ILpChildSelectorViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrv = (ScrollViewer) sender;
            // Subtracting Delta makes wheel-up (positive) scroll up; the sender must be a
            // ScrollViewer or the cast throws.
            scrv.ScrollToVerticalOffset(scrv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
