/*
 * A view model exposes the selected course item to bindings as its id, a picture, the locale
 * entries it offers and an enroll command. CourseId, CourseImage and LanguagesList are computed on
 * every read from _course and from services resolved through the Prism container, so
 * CourseSelected must be set before any of them is read.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BriraTix.Course.ViewModel
{
    public class CourseInfoViewModel : ObservableObject, ICourseInfoViewModel

    {
        private readonly IMessages _msgFile;
        private string _code;
        private readonly IContainerProvider _containerProvider;
        private string _comps;
        private IMenuCourseItem _course;
        private string _description;
        private IEnrollCourseCommand _enrollCourse;
        private string _language;
        private string _level;
        private string _runTime;
        private string _version;

        public CourseInfoViewModel(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            _msgFile = _containerProvider.Resolve<IMessages>();
        }

        public ObservableCollection<KeyValuePair<string, string>> LanguagesList
        {
            get
            {
                var list = new ObservableCollection<KeyValuePair<string, string>>();
                // Each locale element is matched by its Value against the keys of the registered
                // "MenuLocalesList" collection. A locale with no match still adds an entry, the
                // default pair with null key and value, so the result always has one item per
                // locale.
                foreach (XElement locale in CourseSelected.CourseLocales)
                {
                    var tmp = _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("MenuLocalesList")
                        .Where(p => p.Key == locale.Value);
                    list.Add(tmp.FirstOrDefault());
                }

                return list;
            }
        }

        public string CourseId
        {
            get => CourseSelected.CourseId;
        }
        public BitmapImage CourseImage
        {
            get
            {
                // A built-in course whose Code equals the selected CourseId supplies its own Icon,
                // and the first match wins.
                var tmp = _containerProvider.Resolve<ObservableCollection<Icourse_config>>("BuiltInCourseList").Where(p => p.Code == _course.CourseId);
                
                if (tmp.Any())
                {
                    return tmp.First().Icon;
                }

                // With no built-in match, the picture is loaded from default.jpg under the
                // QUATETRO_APP media folder, which sits below the registry's QuatetroLocation
                // path.
                var image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(_containerProvider.Resolve<IQuatetroRegistry>().QuatetroLocation + "\\QUATETRO_APP\\media\\default.jpg", UriKind.Absolute);
                image.EndInit();
                return image;
            }
        }
        public IMenuCourseItem CourseSelected
        {
            get => _course;
            set
            {
                _course = value;
                // CourseId, CourseImage and LanguagesList derive from CourseSelected, so they
                // are raised with it.
                RaisePropertyChanged("CourseSelected");
                RaisePropertyChanged("CourseId");
                RaisePropertyChanged("CourseImage");
                RaisePropertyChanged("LanguagesList");
            }
        }
        /// <summary>
        /// The command is resolved on first read and then reused, so every binding shares one
        /// instance.
        /// </summary>
        public ICommand EnrollCourseCommand => _enrollCourse ?? (_enrollCourse = _containerProvider.Resolve<IEnrollCourseCommand>());
    }
}
