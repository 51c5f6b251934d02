/*
 * Binding surface of the pre-play screen; in PresentationViewModel, Courses is resolved from the
 * container under the name CoursesEnrolledList and EnrolledIndexSelected starts at -1.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;


namespace BriraTix.Core.Interface
{
    public interface IPresentationViewModel
    {
        string NextButtonText { get; }
        string TabHeaderText { get; }
        ObservableCollection<IMenuCourseItem> Courses { get; }
        int EnrolledIndexSelected { get; set; }

        bool DefaultResponse { get; set; }
        string PlayListReady { get; set; }
        BitmapImage DragtoReorderSmallIcon { get; set; }
    }
}
