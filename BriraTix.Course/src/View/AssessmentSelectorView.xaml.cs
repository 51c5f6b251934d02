/*
 * Binds the injected view model as DataContext and scrolls a ScrollViewer by the raw mouse wheel
 * delta.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for AssessmentSelectorView.xaml
    /// </summary>
    public partial class AssessmentSelectorView
    {
        public AssessmentSelectorView(IAssessmentSelectorViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrv = (ScrollViewer)sender;
            // One notch up gives Delta 120, which lowers the offset by 120; setting Handled stops
            // the default scroll from also running.
            scrv.ScrollToVerticalOffset(scrv.VerticalOffset - e.Delta);
            e.Handled = true;
        }
    }
}
