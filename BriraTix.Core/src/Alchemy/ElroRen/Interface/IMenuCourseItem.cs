/*
 * Describes one course as a menu entry: its identity and descriptive text, an icon in three forms
 * (bitmap, URI and SVG text), locales and subtitle lists, enrollment, completion and enabled
 * flags, feedback choices and drag-and-drop visuals. Every property except
 * LanguageListKeyValuePairs has a setter, so list builders and views can both fill and edit the
 * same item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace BriraTix.Core.Interface
{
    public interface IMenuCourseItem
    {
        /// <summary>
        /// Non-generic, so elements come out as object and need casting; CourseLocales is the same.
        /// </summary>
        IEnumerable CourseComps { get; set; }
        string CourseDescription { get; set; }
        IDictionary<string, string> CourseDuration { get; set; }
        bool CourseEnrolled { get; set; }
        string CourseEnrolledName { get; set; }
        string CourseEval { get; set; }
        string CourseEvalUi { get; set; }
        BitmapImage CourseIcon { get; set; }
        string CourseIconUri { get; set; }
        string CourseSvgIcon { get; set; }
        string CourseLevel { get; set; }
        string CourseId { get; set; }
        IEnumerable CourseLocales { get; set; }
        string CourseName { get; set; }
        string CoursePath { get; set; }
        string CourseReadingLevel { get; set; }
        string CourseVersion { get; set; }
        string CourseTest { get; set; }
        string CourseTestUi { get; set; }
        string CourseTopName { get; set; }
        string CourseTopDescription { get; set; }
        string CourseType { get; set; }
        bool IsCourseResponseEnabled { get; set; }
        string CourseDefaultLocale { get; set; }
        string SelectedLocale { get; set; }
        string SelectedSubtitleLocale { get; set; }
        string SelectedFbNum { get; set; }
        bool SelectedResponse { get; set; }
        bool CourseTaken { get; set; }
        bool CourseEnabled { get; set; }
        int Progress { get; set; }
        /// <summary>
        /// Nullable, so an item can carry no priority at all; IMenuParentItem declares the same
        /// nullable Priority.
        /// </summary>
        int? Priority { get; set; }
        ObservableCollection<string> CourseFeedbacks { get; set; }
        ObservableCollection<ICourseLocale> LanguagesList { get; set; }
        ObservableCollection<KeyValuePair<string, string>> SubTitlesList { get; set; }
        /// <summary>
        /// Typed as List&lt;object&gt;, so the compiler does not restrict what is stored here.
        /// </summary>
        List<object> ParentTreeNode { get; set; }
        bool NextCourse { get; set; }
        ObservableCollection<KeyValuePair<string, string>> LanguageListKeyValuePairs { get; }
        ObservableCollection<KeyValuePair<string, string>> SubtitlesBasedOnVersion { get; set; }
        bool CourseFiltered { get; set; }
        string ObservationName { get; set; }
        bool IsGameShowSelected { get; set; }
        /// <summary>
        /// Declared directly rather than by inheriting INotifyPropertyChanged, so this interface
        /// type is not itself an INotifyPropertyChanged; WPF bindings see change notification only
        /// if the implementing class also implements that interface.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        string DragDropTooltipText { get; set; }
        BitmapImage DragDropImage { get; set; }
    }
}
