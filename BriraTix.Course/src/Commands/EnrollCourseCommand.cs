/*
 * Enrolls a course, given directly or through an assignment, into the container's
 * "CoursesEnrolledList". Execute does nothing while the course list is being written to the
 * database, and it skips disabled courses and, for direct courses, ones already enrolled. It then
 * resets the course's enrollment state and sets feedback codes and response settings by course
 * type. Next it fills subtitles and locale full names from "MenuLocalesList", picks a selected
 * locale, and merges the course's locales and subtitles into global lists. Finally it appends the
 * course to the enrolled lists and updates the view model's duration and playbook flag.
 * SetupCourseDefaults must run first because it creates the lists that the later helpers add to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;
using BriraTix.Core.Service;

namespace BriraTix.Course.Commands
{
    public class EnrollCourseCommand : IEnrollCourseCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messages;
        private readonly IQuatetroConfig _sisConfig;
        private readonly IContainerProvider _containerProvider;
        private readonly ICourseViewModel _viewModel;
        private readonly IDownloadCourses _downloadCourses;

        public EnrollCourseCommand(IContainerProvider containerProvider,
            ICustomLogger logger, IMessages messages,
            IQuatetroConfig sisConfig, ICourseViewModel viewmodel,
            IDownloadCourses downloadCourses)
        {
            try
            {
                _containerProvider = containerProvider;
                _viewModel = viewmodel;
                _customLogger = logger;
                _downloadCourses = downloadCourses;
                _messages = messages;
                _sisConfig = sisConfig;
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                _customLogger.LogException(ex);
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // While the automatic course update is writing to the database, the user is told
                // to wait and nothing is enrolled.
                if (_downloadCourses.GetIsWritingCourseListToDb())
                {
                    MessageBox.Show(_messages.getMessage("WaitingForAutomaticCourseUpdates"),
                        _messages.getMessage("PleaseWaitEllipsis"),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                // The parameter may be a course item or an assignment; an assignment's course is
                // used when the parameter is not a course item.
                var course = param as IMenuCourseItem;
                var assignmentItem = param as IAssignmentItem;
                // The duplicate check in the else branch applies only to courses passed directly;
                // the assignment path does not compare against CoursesEnrolledList here.
                if (course == null)
                {
                    if (assignmentItem == null) { return; }
                    course = assignmentItem.MenuCourseItem;
                }
                else
                    //if the course is already in the coursesEnrolledList then exit
                    if (_containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Any(p => p.CourseId == course.CourseId))
                    {
                        return;
                    }

                //if the course doesn't exit or is disabled then exit
                if (course == null || !course.CourseEnabled)
                {
                    return;
                }
                //Create Subtitles and next locale lists
                SetupCourseDefaults(course);

                // "0" is registered for every enrolled course and "1" and "2" only for bi courses;
                // the Contains checks keep each code in the global list once.
                var feedbacksList = _containerProvider.Resolve<ObservableCollection<string>>("GlobalFeedbacks");
                if (!feedbacksList.Contains("0"))
                {
                    feedbacksList.Add("0");
                }

                // The type is upper-cased, so "Company" matches "COMPANY". Any type not listed,
                // including an unknown one, takes the bi-course branch, and a null type throws
                // into the catch.
                switch (course.CourseType.ToUpper())
                {
                    case "COMPANY":
                    case "STANDALONE-TEST":
                    case "STANDALONE-EVAL":
                    case "SCB":
                        SetupNonBiCourse(course);
                        break;
                    default: // bi course
                        SetupBiCourse(course);
                        if (!feedbacksList.Contains("1"))
                        {
                            feedbacksList.Add("1");
                        }
                        if (!feedbacksList.Contains("2"))
                        {
                            feedbacksList.Add("2");
                        }
                        break;
                }

                // Each locale element's value is matched against MenuLocalesList keys with case
                // ignored, so "EN-us" matches "en-US". The matches supply full names for the
                // course's languages, and the first match becomes a subtitle.
                foreach (XElement locale in course.CourseLocales)
                {
                    var courseLocales = _containerProvider.Resolve<ObservableCollection<KeyValuePair<string,string>>>("MenuLocalesList");
                    var matchedLocales = courseLocales.Where(p => string.Equals(p.Key, locale.Value, StringComparison.InvariantCultureIgnoreCase))
                        .ToList();

                    AddLocaleFullNames(course, matchedLocales);
                    if (matchedLocales.Count > 0)
                    {
                        AddSubtitle(course, matchedLocales.FirstOrDefault());
                    }
                }

                // This runs after the full names are filled in, because AddGlobalCourseLocales
                // skips any language whose full name is still null.
                SetSelectedLocale(course);
                AddGlobalCourseLocales(course);
                AddGlobalCourseSubtitles(course);

                // An assignment is added to both the assignment list and the course list; a direct
                // course goes only to the course list.
                if (assignmentItem != null)
                {
                    assignmentItem.MenuCourseItem = course;
                    _containerProvider.Resolve<ObservableCollection<IAssignmentItem>>("AssignmentsEnrolledList").Add(assignmentItem);
                    _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Add(course);
                }
                else
                {
                    _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList").Add(course);
                }
                // The course's duration is added to the view model's running total once the course
                // is in the enrolled list.
                _viewModel.UpdateDuration(course.CourseDuration, "+");

                ObservableCollection<IMenuCourseItem> courses =
                    _containerProvider.Resolve<ObservableCollection<IMenuCourseItem>>("CoursesEnrolledList");
                // This is true only when the list is not empty and every type is exactly "SCB".
                // The comparison is case-sensitive, unlike the upper-cased switch above.
                _viewModel.IsAllPlaybookCourses = courses.Any() &&
                                                   courses.All(x => x.CourseType == "SCB");

                // An empty playlist name becomes "UNTITLED"; a null name is left unchanged,
                // because null does not equal "".
                if (_containerProvider.Resolve<ICourseViewModel>().PlaylistName == "")
                {
                    _containerProvider.Resolve<ICourseViewModel>().PlaylistName = "UNTITLED";
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Resets the enrollment state. It replaces SubTitlesList and CourseFeedbacks, dropping
        /// earlier entries, so it must run before the helpers that append to them. The subtitle
        /// list starts with a "none" entry, which SelectedSubtitleLocale "none" selects, and
        /// Progress starts at -1.
        /// </summary>
        public void SetupCourseDefaults(IMenuCourseItem course)
        {
            if (course == null)
            {
                return;
            }
            course.IsCourseResponseEnabled = true;
            course.SelectedSubtitleLocale = "none";
            course.CourseEnrolled = true;
            course.SubTitlesList = new ObservableCollection<KeyValuePair<string, string>>();
            course.CourseFeedbacks = new ObservableCollection<string> { "0" };
            course.SubTitlesList.Add(new KeyValuePair<string, string>("none", _messages.getMessage("None")));
            course.Progress = -1;
        }

        /// <summary>
        /// Company and standalone test or eval courses get no subtitle. Every other type, "SCB"
        /// included, has the pair appended, with no duplicate check.
        /// </summary>
        public void AddSubtitle(IMenuCourseItem course, KeyValuePair<string, string> subtitlePair)
        {
            switch (course.CourseType.ToUpper())
            {
                case "COMPANY":
                case "STANDALONE-TEST":
                case "STANDALONE-EVAL":
                    break;
                default: // bi course
                    course.SubTitlesList.Add(subtitlePair);
                    break;
            }
        }

        /// <summary>
        /// Only pairs whose locale and full name are both non-null are added. Contains compares key
        /// and value, so one locale with two different full names gives two entries.
        /// </summary>
        public void AddGlobalCourseLocales(IMenuCourseItem course)
        {
            foreach (ICourseLocale language in course.LanguagesList)
            {
                var collection = _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseLocales");
                var pair = new KeyValuePair<string, string>(language.Locale, language.LocaleFullName);
                
                if (pair.Key != null && pair.Value != null && !collection.Contains(pair))
                {
                    collection.Add(pair);
                }
            }
        }

        public void AddGlobalCourseSubtitles(IMenuCourseItem course)
        {
            // Subtitles from non-SCB courses are always merged; SCB courses merge only when the
            // dual-language playbook feature is enabled. Equals is case-sensitive, so "scb" counts
            // as non-SCB.
            if (!course.CourseType.Equals("SCB")
                || (FeatureService.IsFeatureEnabled(FeatureService.Keys.DualLangaugePlaybookCourses) && course.CourseType.Equals("SCB")))
            {
                foreach (var pair in course.SubTitlesList)
                {
                    var collection = _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("GlobalCourseSubTitles");

                    if (!collection.Contains(pair))
                    {
                        collection.Add(pair);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the locale in this order: the configured startup locale if the course offers it,
        /// then the course default, then the first language, and otherwise the startup locale
        /// anyway. For example, with startup "fr", languages "en" and "de", and default "de", the
        /// result is "de".
        /// </summary>
        public void SetSelectedLocale(IMenuCourseItem course)
        {
            //Setup locale list
            var strDefaultLocale = _sisConfig.getConfigValue("//startup//locale");
            var defaultLocale =
                _containerProvider.Resolve<ObservableCollection<KeyValuePair<string, string>>>("MenuLocalesList").Where(p =>
                    string.Equals(p.Key, strDefaultLocale, StringComparison.InvariantCultureIgnoreCase));

            // If the startup locale is not in MenuLocalesList, FirstOrDefault yields a pair with a
            // null key, and this branch matches only a language whose locale is null.
            if (course.LanguagesList.Any(l => (string.Equals(l.Locale, defaultLocale.FirstOrDefault().Key, StringComparison.InvariantCultureIgnoreCase))))
            {
                course.SelectedLocale = strDefaultLocale;
            }
            else if (course.LanguagesList.Any(p => string.Equals(p.Locale, course.CourseDefaultLocale, StringComparison.InvariantCultureIgnoreCase)))
            {
                course.SelectedLocale = course.CourseDefaultLocale;
            }
            else if (course.LanguagesList.Count > 0)
            {
                course.SelectedLocale = course.LanguagesList[0].Locale;
            }
            else
            {
                course.SelectedLocale = strDefaultLocale;
            }
        }

        /// <summary>
        /// Each course language takes the full name of every menu entry whose key matches its
        /// locale with case ignored; if several match, the last one wins.
        /// </summary>
        public void AddLocaleFullNames(IMenuCourseItem course, List<KeyValuePair<string, string>> menuLocalesList)
        {
            foreach (ICourseLocale language in course.LanguagesList)
            {
                foreach (var locale in menuLocalesList.Where(d => string.Equals(d.Key, language.Locale, StringComparison.InvariantCultureIgnoreCase)))
                {
                    language.LocaleFullName = locale.Value;
                }
            }
        }
        /// <summary>
        /// Appends "1" and "2" to the list that SetupCourseDefaults created, giving "0", "1", "2".
        /// The feedback count is a config string, and the response flag comes from the bi-results
        /// setting.
        /// </summary>
        public void SetupBiCourse(IMenuCourseItem course)
        {
            course.CourseFeedbacks.Add("1");
            course.CourseFeedbacks.Add("2");
            course.SelectedFbNum = _sisConfig.getConfigValue("//training_module//number_of_feedbacks");
            var _strSeletedResponse = _sisConfig.getConfigValue(" //training_module//show_bi_results");
            course.SelectedResponse = SetSelectedResponse(_strSeletedResponse);
        }
        /// <summary>
        /// For a COMPANY course with both a test and an eval, the response is on only when both
        /// settings are exactly "yes". With one of them, that one's setting decides; with neither,
        /// the response is disabled and off. An "SCB" course matches no case, so only SelectedFbNum
        /// is set.
        /// </summary>
        public void SetupNonBiCourse(IMenuCourseItem course)
        {
            course.SelectedFbNum = "0";
            switch (course.CourseType.ToUpper())
            {
                case "COMPANY":
                    if (!string.IsNullOrEmpty(course.CourseTest) && !string.IsNullOrEmpty(course.CourseEval))
                    {
                        var strSeletedResponseTest = _sisConfig.getConfigValue(" //training_module//show_test_results");
                        var strSeletedResponseEval = _sisConfig.getConfigValue(" //training_module//show_eval_results");
                        if (strSeletedResponseTest == "yes" && strSeletedResponseEval == "yes")
                        {
                            course.SelectedResponse = true;
                        }
                        else
                        {
                            course.SelectedResponse = false;
                        }
                    }
                    else if (!string.IsNullOrEmpty(course.CourseTest))
                    {
                        var _strSeletedResponse = _sisConfig.getConfigValue(" //training_module//show_test_results");
                        course.SelectedResponse = SetSelectedResponse(_strSeletedResponse);
                    }
                    else if (!string.IsNullOrEmpty(course.CourseEval))
                    {
                        var _strSeletedResponse = _sisConfig.getConfigValue(" //training_module//show_eval_results");
                        course.SelectedResponse = SetSelectedResponse(_strSeletedResponse);
                    }
                    else
                    {
                        course.IsCourseResponseEnabled = false;
                        course.SelectedResponse = false;
                    }
                    break;
                case "STANDALONE-TEST":
                    var _strSeletedResponseSAT = _sisConfig.getConfigValue(" //training_module//show_test_results");
                    course.SelectedResponse = SetSelectedResponse(_strSeletedResponseSAT);
                    break;
                case "STANDALONE-EVAL":
                    var _strSeletedResponseSAE = _sisConfig.getConfigValue(" //training_module//show_eval_results");
                    course.SelectedResponse = SetSelectedResponse(_strSeletedResponseSAE);
                    break;
            }
        }

        /// <summary>
        /// Only the exact lowercase "yes" gives true; "no", "Yes", null and any other value give
        /// false.
        /// </summary>
        private static bool SetSelectedResponse(string strSeletedResponse)
        {
            switch (strSeletedResponse)
            {
                case "yes":
                    return true;
                case "no":
                    return false;
                default:
                    return false;
            }
        }
    }
}
