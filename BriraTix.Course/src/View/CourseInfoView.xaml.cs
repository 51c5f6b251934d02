using System.Windows.Controls;
using BriraTix.Core.Interface;

namespace BriraTix.Course.View
{
    /// <summary>
    /// Interaction logic for CourseInfoView.xaml
    /// </summary>
    public partial class CourseInfoView : UserControl
    {
        public CourseInfoView(ICourseInfoViewModel viewModel, object course)
        {
            // The course is set before the bindings read the view model, which reads everything
            // from it.
            viewModel.CourseSelected = course as IMenuCourseItem;
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
