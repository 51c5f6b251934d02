/*
 * Bindable course entry for the menu. It holds a name, a bitmap icon and an SVG icon string, and
 * two UI strings for test and evaluation. Each setter stores its value and raises a change
 * notification named after the property through ObservableObject.
 */
using System.Windows.Media.Imaging;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Model
{
    public class PlayListMenuCourseItem : ObservableObject, IPlayListMenuCourseItem
    {
        private string _courseEvalUI;

        private BitmapImage _courseIcon;
        private string _courseSvgIcon;

        private string _courseName;

        private string _courseTestUI;

        public string CourseName
        {
            get { return _courseName; }
            set
            {
                _courseName = value;
                // The setters do not compare old and new values, so assigning the same value still
                // raises PropertyChanged.
                RaisePropertyChanged("CourseName");
            }
        }

        /// <summary>
        /// CourseIcon and CourseSvgIcon are independent: setting one neither clears nor notifies
        /// the other.
        /// </summary>
        public BitmapImage CourseIcon
        {
            get { return _courseIcon; }
            set
            {
                _courseIcon = value;
                RaisePropertyChanged("CourseIcon");
            }
        }
        public string CourseSvgIcon
        {
            get { return _courseSvgIcon; }
            set
            {
                _courseSvgIcon = value;
                RaisePropertyChanged("CourseSvgIcon");
            }
        }
        public string CourseTestUI
        {
            get { return _courseTestUI; }
            set
            {
                _courseTestUI = value;
                RaisePropertyChanged("CourseTestUI");
            }
        }

        public string CourseEvalUI
        {
            get { return _courseEvalUI; }
            set
            {
                _courseEvalUI = value;
                RaisePropertyChanged("CourseEvalUI");
            }
        }
    }
}
