/*
 * Binds the course library screen to its view model, then has the view model fill the locale box
 * and filter the course lists.
 */
using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for CourseView.xaml
    /// </summary>
    public partial class CourseView : UserControl
    {
        public CourseView(ICourseViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.InitLocaleFilterBox();
        }
    }
}
