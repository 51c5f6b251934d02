/*
 * Name, bitmap and SVG icons, and test and evaluation UI strings for one playlist entry.
 */
using System.Windows.Media.Imaging;

namespace BriraTix.Core.Interface
{
    public interface IPlayListMenuCourseItem
    {
        string CourseName { get; set; }
        BitmapImage CourseIcon { get; set; }
        string CourseSvgIcon { get; set; }
        string CourseTestUI { get; set; }
        string CourseEvalUI { get; set; }

    }
}
