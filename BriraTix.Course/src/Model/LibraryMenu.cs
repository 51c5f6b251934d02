/*
 * Builds the library menu's course list by turning course rows from the course repository into
 * menu items. Each row is enriched by type from the built-in, creator or playbook configuration
 * lists and from repository lookups, then given an icon, a language list and test/evaluation link
 * visibility. LoadCourses stores the default locale in a field that the enrichment, name lookup
 * and playbook merge steps read, so calling BuildOutCourseMenuItems before any LoadCourses leaves
 * it null. Built-in, creator and playbook rows sharing a course id are merged, while company, test
 * and evaluation rows are appended as they come.
 */
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

namespace BriraTix.Course.Model
{
    public class LibraryMenu : ILibraryMenu
    {
        private readonly ICourseRepository _courseRepository;
        private readonly ITestRepository _testRepository;
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _messages;
        private readonly IQuatetroConfig _quatetroConfig;

        /// <summary>
        /// Configuration lists searched by course code. The built-in and creator lists back
        /// BuildOutAlchemyOrCreatorItem, and the built-in and playbook lists also supply the
        /// language lists built in BuildOutCourseMenuItem.
        /// </summary>
        private readonly IEnumerable<Icourse_config> _builtInCourseList;
        private readonly IEnumerable<Icourse_config> _playbookCourseList;
        private readonly IEnumerable<Icourse_config> _creatorCourseList;

        /// <summary>
        /// Read once at construction; when it is empty, creator courses get no course path.
        /// </summary>
        private readonly string _dbConnectionString;

        /// <summary>
        /// Set on each LoadCourses call from the startup locale setting and null until then.
        /// </summary>
        private string _defaultLocale;

        /// <summary>
        /// The playbook list comes before the built-in list in the parameter order, unlike the
        /// field order, so positional callers must pass them in this order.
        /// </summary>
        public LibraryMenu(ICustomLogger customLogger, IQuatetroConfig quatetroConfig, IMessages messages, ICourseRepository courseRepository, ITestRepository testRepository,
                            IEnumerable<Icourse_config> playbookCourseList, IEnumerable<Icourse_config> builtInCourseList, IEnumerable<Icourse_config> creatorCourseList)
        {
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _messages = messages;
            _courseRepository = courseRepository;
            _testRepository = testRepository;
            _playbookCourseList = playbookCourseList;
            _builtInCourseList = builtInCourseList;
            _creatorCourseList = creatorCourseList;

            _dbConnectionString = _quatetroConfig.DBConnectionString_OS;
        }
        public void LoadCourses(IList<IMenuCourseItem> menuCourseItems)
        {
            // Clearing first makes each load a full rebuild, so the merge steps below only ever
            // see items from this load.
            menuCourseItems.Clear();
            // Re-read on every load, so a changed startup locale takes effect on the next load.
            _defaultLocale = _quatetroConfig.getConfigValue("//startup//locale");
            PopulateCourseMenuItemList(menuCourseItems);
        }

        #region PopulateAndBuildCourseMenuItems
        /// <summary>
        /// Populates the menu course item list from the filtered courses in the database
        /// </summary>
        /// <param name="menuCourseList">the current course list for the user</param>
        private void PopulateCourseMenuItemList(IList<IMenuCourseItem> menuCourseList)
        {
            BuildOutCourseMenuItems(menuCourseList, _courseRepository.GetFilteredCoursesFromDb());
        }

        /// <summary>
        /// Public entry point that can also be fed a course list directly; a null list adds
        /// nothing. Rows with a null CourseID are skipped, as are rows whose Type matches no case,
        /// since the switch has no default.
        /// </summary>
        public void BuildOutCourseMenuItems(IList<IMenuCourseItem> menuCourseList, List<Alchemy.Player.Domain.Course>? courses)
        {
            if (courses != null)
            {
                foreach (var c in courses)
                {
                    if (c.CourseID != null)
                    {
                        // Normalised duration, e.g. "1:30" becomes "1:30:00". It is stored under
                        // the row's Locales value so a merged item can hold one duration per
                        // locale.
                        string courseDuration = GetCourseDuration(c.Duration);
                        // Starting item shared by every type: test and eval UI begin Hidden and
                        // the course starts enabled. The type-specific builders overwrite these
                        // fields, and BuildOutCourseMenuItem sets the final visibility to Visible
                        // or Collapsed.
                        IMenuCourseItem startingMenuItem = new MenuCourseItem
                        {
                            CourseId = c.CourseID,
                            CourseName = c.Name,
                            CourseType = c.Type,
                            CourseDuration = new Dictionary<string, string> { { c.Locales, courseDuration } },
                            CourseEvalUi = "Hidden",
                            CourseTestUi = "Hidden",
                            CourseEnabled = true,
                            CourseTopName = c.Category
                        };
                        switch (c.Type)
                        {
                            case "BUILTIN":
                            case "CREATOR":
                                // Built-in and creator rows with the same course id are merged:
                                // only the first row becomes a menu item, and later rows just add
                                // or replace the duration for their locale.
                                IMenuCourseItem newItem = BuildOutCourseMenuItem(BuildOutAlchemyOrCreatorItem(startingMenuItem));
                                UpdateOrAddCourseItem(menuCourseList, newItem, c.Locales, courseDuration);
                                break;
                            case "COMPANY":
                                // Company rows are appended without a duplicate check.
                                menuCourseList.Add(BuildOutCourseMenuItem(BuildOutCompanyMenuCourseItem(startingMenuItem)));
                                break;
                            case "SCB":
                                IMenuCourseItem playbookMenuCourseItem = BuildOutCourseMenuItem(BuildOutPlaybookMenuCourseItem(startingMenuItem));
                                // Playbook ids hold a base code and a locale, e.g. "ABC:en_US".
                                // The suffix is stripped only after building, because the playbook
                                // builder parses the locale out of the full id. The stripped id is
                                // what lets rows of different locales meet in the merge.
                                playbookMenuCourseItem.CourseId = playbookMenuCourseItem.CourseId.Split(':')[0];
                                UpdateOrAddPlaybookMenuItem(menuCourseList, playbookMenuCourseItem);
                                break;
                            case "TEST":
                            case "EVALUATION":
                                // Test and evaluation rows are appended without a duplicate check,
                                // and the builder retypes them as standalone items.
                                menuCourseList.Add(BuildOutCourseMenuItem(BuildOutTestEvalCourseItem(startingMenuItem)));
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Merges by exact, case-sensitive course id. When a match exists, newItem is discarded and
        /// only the existing item's duration dictionary changes. A row in another locale adds an
        /// entry, while a repeat of a known locale overwrites its duration.
        /// </summary>
        private void UpdateOrAddCourseItem(IList<IMenuCourseItem> menuCourseList, IMenuCourseItem newItem, string locale, string duration)
        {
            var existingItem = menuCourseList.FirstOrDefault(c => c.CourseId.Equals(newItem.CourseId));

            if (existingItem != null)
            {
                if (existingItem.CourseDuration.ContainsKey(locale))
                {
                    existingItem.CourseDuration[locale] = duration;
                }
                else
                {
                    existingItem.CourseDuration.Add(locale, duration);
                }
            }
            else
            {
                menuCourseList.Add(newItem);
            }
        }
        /// <summary>
        /// The first row for a stripped id is kept unless a later row is in the configured default
        /// locale and carries a different name; in that case the later row replaces it. All other
        /// duplicates are dropped. Both CourseVersion strings must parse with Version.Parse, which
        /// throws otherwise.
        /// </summary>
        private void UpdateOrAddPlaybookMenuItem(IList<IMenuCourseItem> menuCourseList, IMenuCourseItem newItem)
        {
            var existingItem = menuCourseList.FirstOrDefault(x => x.CourseId == newItem.CourseId);

            if (existingItem != null)
            {
                if (newItem.CourseDefaultLocale == _defaultLocale && existingItem.CourseName != newItem.CourseName)
                {
                    var newItemVersion = Version.Parse(newItem.CourseVersion);
                    var existingItemVersion = Version.Parse(existingItem.CourseVersion);

                    // Keeps the higher version across the replaced and replacing items. Version
                    // compares numerically, so "1.10" beats "1.2" and the replacement keeps
                    // "1.10".
                    newItem.CourseVersion = newItemVersion > existingItemVersion ? newItem.CourseVersion : existingItem.CourseVersion;

                    // Remove then Add moves the replacement to the end of the list rather than
                    // keeping the old position.
                    menuCourseList.Remove(existingItem);
                    menuCourseList.Add(newItem);
                }
            }
            else
            {
                menuCourseList.Add(newItem);
            }
        }
        /// <summary>
        /// Matches the course id to a configuration code, ignoring case; any type other than
        /// BUILTIN searches the creator list.
        /// </summary>
        public IMenuCourseItem BuildOutAlchemyOrCreatorItem(IMenuCourseItem mci)
        {
            var matchingRecord = mci.CourseType == "BUILTIN"
                ? _builtInCourseList.Cast<Icourse_config>().FirstOrDefault(p => string.Equals(p.Code, mci.CourseId, StringComparison.InvariantCultureIgnoreCase))
                : _creatorCourseList.Cast<Icourse_config>().FirstOrDefault(p => string.Equals(p.Code, mci.CourseId, StringComparison.InvariantCultureIgnoreCase));

            // Without a configuration, the item keeps a repository name, empty test/eval links and
            // the enabled flag from the starting item. It gets no default locale, locales or
            // version.
            if (matchingRecord == null)
            {
                // Built-in names are looked up with the configured default locale and en_US,
                // creator names with empty locale arguments.
                mci.CourseName = string.Equals(mci.CourseType, "BUILTIN") ? _courseRepository.GetCourseName(mci.CourseId, _defaultLocale, "en_US") : _courseRepository.GetCourseName(mci.CourseId, "", "");
                mci.CourseEval = string.Empty;
                mci.CourseTest = string.Empty;

                return mci;
            }
            try
            {

                // Any exception from here on disables the item and is logged instead of aborting
                // the whole menu load.
                mci.CourseDefaultLocale = matchingRecord.DefaultLocale;
                if (string.Equals(mci.CourseType, "CREATOR") && !string.IsNullOrEmpty(_dbConnectionString))
                {
                    // Creator course paths are only resolved when a database connection string was
                    // configured.
                    mci.CoursePath = _courseRepository.GetPathOfTheCourse(matchingRecord.Code);
                }

                mci.CourseEval = _testRepository.GetLinkTestEvalFromDb(mci.CourseId, "EVAL");
                mci.CourseTest = _testRepository.GetLinkTestEvalFromDb(mci.CourseId, "TEST");

                if (string.Equals(mci.CourseType, "CREATOR") && Version.TryParse(matchingRecord.ToolsVersion, out var creatorVersion))
                {
                    if (creatorVersion.CompareTo(new Version("1.2.0.0")) < 0)
                    {
                        mci.CourseEnabled = false;
                    }
                }


                // Wraps each configured locale string in a locale element, giving CourseLocales
                // the same element shape that the company, playbook and test builders produce.
                var locales = new XElement("locales", matchingRecord.Locales.Cast<string>().Select(loc => new XElement("locale", loc)));

                mci.CourseLocales = locales.Descendants("locale");
                SetCourseDetails(mci, matchingRecord);

            }
            catch (Exception e)
            {
                mci.CourseEnabled = false;
                _customLogger.LogException(e);
            }

            return mci;
        }

        /// <summary>
        /// Sets the course details
        /// </summary>
        /// <param name="mci">The mci.</param>
        private void SetCourseDetails(IMenuCourseItem mci, Icourse_config courseConfig)
        {
            // Prefers locale configurations for the configured default locale and falls back to
            // those for the course's own default locale. Only the first match is used.
            var localeConfigs = courseConfig.Configs.Cast<ILocaleConfigs>().Where(comp => comp.Locale == _defaultLocale).ToArray();

            if (!localeConfigs.Any()) localeConfigs = courseConfig.Configs.Cast<ILocaleConfigs>().Where(comp => comp.Locale == courseConfig.DefaultLocale).ToArray();
            // When neither locale matches, ElementAt(0) throws and the catch sets the name to the
            // configuration name plus a pre 5.0 note. This overrides any creator name already
            // assigned and leaves the other details unset.
            try
            {
                var courseName = string.Equals(mci.CourseType, "CREATOR") ? GetCreatorCourseName(mci) : localeConfigs.ElementAt(0).Name;

                mci.CourseName = courseName;
                mci.CourseReadingLevel = localeConfigs.ElementAt(0).ReadingLevel;

                mci.CourseDescription = localeConfigs.ElementAt(0).Description;
                mci.CourseLevel = localeConfigs.ElementAt(0).Level;
                mci.CourseVersion = courseConfig.Version;
                // Competencies of the chosen locale are wrapped in comp elements, the same way
                // locales are.
                var comps = new XElement("comps", localeConfigs.ElementAt(0).Comps.Cast<string>().Select(comp => new XElement("comp", comp)));
                mci.CourseComps = comps.Descendants("comp");
            }
            catch (Exception e)
            {
                mci.CourseName = courseConfig.Name + " (locale config not found - pre 5.0 course)";
                _customLogger.LogException(e);
            }
        }

        /// <summary>
        /// Gets the name of the creator course
        /// </summary>
        /// <param name="mci">The menu course item</param>
        private string GetCreatorCourseName(IMenuCourseItem mci)
        {

            // Looked up with empty locale arguments. The suffix relies on CourseEnabled having
            // been set by the tools version check beforehand.
            string courseName = _courseRepository.GetCourseName(mci.CourseId, "", "");

            if (!mci.CourseEnabled)
            {
                courseName += " (Creator version no longer supported)";
            }

            return courseName;
        }

        /// <summary>
        /// Add the company course to the list course menu item list
        /// </summary>
        /// <param name="mci">The mci.</param>
        private IMenuCourseItem BuildOutCompanyMenuCourseItem(IMenuCourseItem mci)
        {
            var courses = _courseRepository.GetCourse(mci.CourseId);
            // A missing repository record leaves the item as the caller built it, without path,
            // links or locales.
            if (courses == null) return mci;

            // The single stored locale is converted to hyphen form, e.g. en_US becomes en-US. It
            // becomes both the default and the only listed locale.
            string courseLocale = courses.Locales.Replace("_", "-");

            XElement locales = new XElement("locales", new XElement("locale", courseLocale));
            mci.CourseDefaultLocale = courseLocale;
            mci.CoursePath = _courseRepository.GetPathOfTheCourse(courses.CourseID);
            mci.CourseEval = _testRepository.GetLinkTestEvalFromDb(courses.CourseID, "EVAL");
            mci.CourseTest = _testRepository.GetLinkTestEvalFromDb(courses.CourseID, "TEST");
            // Company items are always enabled and carry no competencies.
            mci.CourseEnabled = true;
            mci.CourseLocales = locales.Descendants("locale");
            mci.CourseComps = null;
            mci.CourseTopName = courses.Category;

            return mci;
        }

        /// <summary>
        /// Add the scb course to the list course menu item list
        /// </summary>
        /// <param name="mci">The menu course item</param>
        public IMenuCourseItem BuildOutPlaybookMenuCourseItem(IMenuCourseItem mci)
        {
            // Expects ids of the form base:locale; e.g. "ABC:en_US" gives base ABC and locale
            // en-US. Extra colon-separated parts are ignored, and an id without a colon is only
            // logged and returned unenriched.
            string[] ids = mci.CourseId.Split(':');
            if (ids.Length >= 2)
            {
                string baseCourseId = ids[0];
                string courseLocale = ids[1].Replace('_', '-');
                // The playbook configuration must list the hyphenated locale and match the base
                // code, ignoring case.
                var courseConfig = _playbookCourseList.FirstOrDefault(c => c.Locales.Contains(courseLocale) && string.Equals(c.Code, baseCourseId, StringComparison.InvariantCultureIgnoreCase));

                // The repository lookup uses the full base:locale id, not the base code.
                var matchingRecords = _courseRepository.GetCourse(mci.CourseId);
                if (matchingRecords == null) return mci;
                string courseLocales = matchingRecords.Locales.Replace("_", "-");
                List<XElement> localeList = new List<XElement>();
                // With a matching configuration, every locale it configures is listed; otherwise
                // only the record's own locale is.
                if (courseConfig != null)
                {
                    foreach (ILocaleConfigs singleLocale in courseConfig.Configs)
                        localeList.Add(new XElement("locale", singleLocale.Locale));
                }
                else localeList.Add(new XElement("locale",courseLocales));
                
                XElement locales = new XElement("locales", localeList);
                // This record locale is what UpdateOrAddPlaybookMenuItem compares with the
                // configured default locale.
                mci.CourseDefaultLocale = courseLocales;

                mci.CoursePath = _courseRepository.GetPathOfTheCourse(matchingRecords.CourseID);
                mci.CourseEval = _testRepository.GetLinkTestEvalFromDb(matchingRecords.CourseID, "EVAL");
                mci.CourseTest =  _testRepository.GetLinkTestEvalFromDb(matchingRecords.CourseID, "TEST");
                mci.CourseEnabled = true;
                mci.CourseLocales = locales.Descendants("locale");
                mci.CourseComps = null;
                mci.CourseTopName = matchingRecords.Category;
                // The record's version is what the playbook merge compares.
                mci.CourseVersion = matchingRecords.Version;
            }
            else
            {
                _customLogger.Log($"Invalid CourseId format: {mci.CourseId}", Category.Exception, Priority.High);
            }

            return mci;
        }

        /// <summary>
        /// Add the test course to the list course menu item list
        /// </summary>
        /// <param name="mci"></param>
        public IMenuCourseItem BuildOutTestEvalCourseItem(IMenuCourseItem mci)
        {
            // Test and evaluation records come from a separate lookup; a missing one leaves the
            // item unenriched.
            var matchingRecords = _courseRepository.GetTestCourse(mci.CourseId);
            if (matchingRecords == null) return mci;

            string courseLocales = matchingRecords.Locales.Replace("_", "-");

            XElement locales = new XElement("locales", new XElement("locale", courseLocales));
            mci.CourseDefaultLocale = courseLocales;
            // Standalone tests have no linked test or eval, so both buttons end up collapsed.
            mci.CourseEval = string.Empty;
            mci.CourseTest = string.Empty;
            // The item is enabled only when the test repository reports that the test exists.
            mci.CourseEnabled = _testRepository.TestExist(mci.CourseId);
            mci.CourseLocales = locales.Descendants("locale");

            //test & eval course
            if (matchingRecords.Type.Equals("TEST", StringComparison.InvariantCultureIgnoreCase))
            {
                // The retyped value selects the test or evaluation icon in GetCourseIcon; other
                // record types keep their original type.
                mci.CourseType = "STANDALONE-TEST";
            }
            else if (matchingRecords.Type.Equals("EVALUATION", StringComparison.InvariantCultureIgnoreCase))
            {
                mci.CourseType = "STANDALONE-EVAL";
            }

            return mci;
        }

        /// <summary>
        /// Sets the icon, languages and test/evaluation visibility of the menu course item
        /// </summary>
        /// <param name="mci">The menu course item</param>
        private IMenuCourseItem BuildOutCourseMenuItem(IMenuCourseItem mci)
        {
            // The out flag is true when the course is treated as missing, which hides its test and
            // eval buttons below.
            var courseIcon = GetCourseIcon(mci, out var missingCourseIconIsShow);

            mci.CourseIcon = courseIcon;
            mci.CourseIconUri = mci.CourseIcon.UriSource.ToString();
            // Built-in and playbook items take languages from the configuration lists, with
            // per-locale versions. All other types use the locale elements set by their builder:
            // one language per element, without a version.
            if (mci.CourseType.ToUpper() == "BUILTIN")
            {
                mci.LanguagesList = BuildCourseLocales(_builtInCourseList.ToList(), mci.CourseId);
            }
            else if (mci.CourseType.ToUpper() == "SCB")
            {
                mci.LanguagesList = BuildCourseLocales(_playbookCourseList.ToList(), mci.CourseId);
            }
            else
            {
                mci.LanguagesList = new ObservableCollection<ICourseLocale>();
                foreach (var parsedLocale in mci.CourseLocales)
                {
                    // Each element is reparsed from its XML text, and only its text value is kept.
                    var localeXElement = XElement.Parse(parsedLocale.ToString());
                    var courseLocale = new CourseLocale { Locale = localeXElement.Value };
                    mci.LanguagesList.Add(courseLocale);
                }
            }
            // Buttons show only with a non-empty link and a course not flagged missing; e.g. a
            // disabled built-in course with links still gets Collapsed.
            mci.CourseTestUi = !string.IsNullOrEmpty(mci.CourseTest) && !missingCourseIconIsShow ? "Visible" : "Collapsed";
            mci.CourseEvalUi = !string.IsNullOrEmpty(mci.CourseEval) && !missingCourseIconIsShow ? "Visible" : "Collapsed";

            return mci;
        }

        /// <summary>
        /// Adds the course icon (displayed within the Library grid)
        /// </summary>
        /// <returns>The bitmap image of the course icon</returns>
        private BitmapImage GetCourseIcon(IMenuCourseItem course, out bool isEliminateLinked)
        {
            var icon = new BitmapImage();
            icon.BeginInit();
            isEliminateLinked = false;
            string iconLocation = "/BriraTix.Shell;component/Images/Icons-16/";

            // Creator, company and playbook items share icons: enabled ones get the company icon
            // and disabled ones the missing icon, but their links are not eliminated.
            string missing = course.CourseEnabled ? "company%20specific-16.png" : "missing-activity-16.png";

            // Type matching here ignores case, unlike the exact matches used when building items.
            switch (course.CourseType.ToUpper())
            {
                case "CREATOR":
                case "COMPANY":
                case "SCB":
                    icon.UriSource = new Uri(iconLocation + missing, UriKind.Relative);
                    course.CourseSvgIcon = course.CourseEnabled ? "CompanyCourseIcon" : "MissingCourseIcon";
                    break;
                case "STANDALONE-TEST":
                    icon.UriSource = new Uri(iconLocation + "test-16.png", UriKind.Relative);
                    course.CourseSvgIcon = "TestIcon";
                    break;
                case "STANDALONE-EVAL":
                    icon.UriSource = new Uri(iconLocation + "evaluation-16.png", UriKind.Relative);
                    course.CourseSvgIcon = "EvalIcon";
                    break;
                case "BUILTIN":
                    if (!course.CourseEnabled)
                    {
                        // If builtin course is missing, put up default course missing icon and eliminate links
                        isEliminateLinked = true;
                        icon.UriSource = new Uri(iconLocation + "missing-activity-16.png", UriKind.Relative);
                        course.CourseSvgIcon = "MissingCourseIcon";
                        break;
                    }
                    icon.UriSource = new Uri(iconLocation + "quatetro%20courseware-16.png", UriKind.Relative);
                    course.CourseSvgIcon = "AlchemyCourseIcon"; 
                    break;
                // Unrecognised enabled types get the delete icon and keep their links. A disabled
                // item, or one with an empty type, is treated as missing and loses its links.
                default:
                    if (course.CourseEnabled && !string.IsNullOrEmpty(course.CourseType))
                    {
                        icon.UriSource = new Uri(iconLocation + "delete-remove-16.png", UriKind.Relative);
                        course.CourseSvgIcon = "MissingCourseIcon"; 
                    }
                    else
                    {
                        isEliminateLinked = true;
                        icon.UriSource = new Uri(iconLocation + "missing-activity-16.png", UriKind.Relative);
                        course.CourseSvgIcon = "MissingCourseIcon"; 
                    }
                    break;
            }
            icon.EndInit();
            return icon;
        }

        /// <summary>
        /// Populates the list of locale options in the bookmark/resume dialog from the configurations matching the course id.
        /// </summary>
        /// <param name="configList">The course configuration list</param>
        /// <param name="courseId">The course id</param>
        /// <returns>The collection of course locales</returns>
        public ObservableCollection<ICourseLocale> BuildCourseLocales(List<Icourse_config> configList, string courseId)
        {
            ObservableCollection<ICourseLocale> returnCourseLocales = new ObservableCollection<ICourseLocale>();

            if (configList == null || string.IsNullOrEmpty(courseId)) return returnCourseLocales;

            List<Icourse_config> selectedCourseConfigs = configList.Where(c => IsCourseEligible(c, courseId)).ToList();

            foreach (var config in selectedCourseConfigs)
            {
                foreach (ILocaleConfigs locale in config.Configs)
                {
                    returnCourseLocales.Add(new CourseLocale() { Locale = locale.Locale, Version = locale.Version });
                }
            }

            return returnCourseLocales;
        }

        /// <summary>
        /// Determines if the course is eligible to be added to the list of course locales
        /// </summary>
        /// <param name="course">The course</param>
        /// <param name="courseId">The course ID</param>
        /// <returns>true, if the course is eligible to be added
        /// false, otherwise</returns>
        private bool IsCourseEligible(Icourse_config course, string courseId)
        {
            string configCode = course.Code.ToLower();
            string[] courseCodeAndLocale = courseId.ToLower().Split(':');

            string courseCode = courseCodeAndLocale[0];


            return string.Equals(configCode, courseCode, StringComparison.CurrentCultureIgnoreCase);

        }
        #endregion
        
        /// <summary>
        /// Null stays null and empty becomes "00:00". Values already ending in ":0" or ":00" are
        /// kept, and any other value gets ":00" appended; e.g. "1:30" becomes "1:30:00" while
        /// "2:00" is unchanged.
        /// </summary>
        static string GetCourseDuration(string duration)
        {
            if (duration == null)
                return null;

            if (duration.EndsWith(":0") || duration.EndsWith(":00"))
                return duration;

            return !string.IsNullOrEmpty(duration) ? duration + ":00" : "00:00";
        }
    }
}
