/*
 * Builds the list of course configurations for the modules under the registry's module location.
 * LoadConfigs first runs ConvertOldCourses, which copies each module's legacy xml folder into
 * per-locale xml_<locale> folders. It then lists the module directories, optionally narrows them
 * with the downloaded-course filter, and reads each one through ReadConfig, attaching a thumbnail
 * image. ReadConfig chooses the config.xml path by module kind, collects the locale list, and adds
 * one LocaleConfigs for each readable locale/<loc>/xml/config.xml. All XML reads go through the
 * overridable LoadXElement, and most read failures yield null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using BriraTix.Core.Model;
using Prism.Events;
using Category = BriraTix.Core.Interface.Category;
using Priority = BriraTix.Core.Interface.Priority;

namespace BriraTix.CourseConfig.Model
{
    public class CourseConfigsXML : ICourseConfigsXML
    {
        private readonly ICustomLogger _customLogger;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Supplies ModuleLocation, the root that holds one subdirectory per module, and
        /// QuatetroLocation, which is used for the default course image.
        /// </summary>
        private readonly IQuatetroRegistry _quatetroRegistry;
        /// <summary>
        /// Used only when LoadConfigs receives a non-null list of downloaded course IDs.
        /// </summary>
        private readonly IPostDownloadBuiltInConfigFilters _postDownloadBuiltInConfigFilters;

        public CourseConfigsXML(ICustomLogger customLogger, IQuatetroRegistry quatetroRegistry,
            IPostDownloadBuiltInConfigFilters postDownloadBuiltInConfigFilters,
            IEventAggregator eventAggregator)
        {
            _quatetroRegistry = quatetroRegistry;
            _customLogger = customLogger;
            _eventAggregator = eventAggregator;
            _postDownloadBuiltInConfigFilters = postDownloadBuiltInConfigFilters;
        }

        public IEnumerable<Icourse_config> LoadConfigs(IEnumerable<string> downloadedBuiltInCourses = null)
        {
            var pluginList = new List<Icourse_config>();
            var moduleLocation = _quatetroRegistry.ModuleLocation;
            // Runs outside the try below, so an exception thrown during conversion reaches the
            // caller instead of the IOException or general handlers.
            ConvertOldCourses();

            try
            {
                var moduleDirectory = new DirectoryInfo(moduleLocation);
                if (!moduleDirectory.Exists)
                {
                    // A missing root is created, so a first run yields an empty list rather than
                    // an error.
                    moduleDirectory.Create();
                }

                var courseDirectories = moduleDirectory.GetDirectories();

                // filter out previously downloaded built in courses first
                if (downloadedBuiltInCourses != null)
                {
                    // The filter keeps a directory whose name equals the part of a course ID
                    // before its first hyphen, so the ID "ABC-123" keeps the directory "ABC". An
                    // empty ID list leaves no directories, and the result is an empty list.
                    courseDirectories = _postDownloadBuiltInConfigFilters.FilterDownloadedBuiltInCourses(downloadedBuiltInCourses, courseDirectories);
                }

                foreach (var directory in courseDirectories)
                {
                    Icourse_config cc;
                    string courseDirectory;

                    // Only UAAMX and UAMX are read with isBuiltInCourse false, so their config
                    // comes from xml\config.xml. Every other directory is read through its
                    // xml_<locale> folders.
                    if (directory.Name != "UAAMX" && directory.Name != "UAMX")
                    {
                        courseDirectory = moduleLocation + "\\" + directory.Name;
                        cc = ReadConfig(true, courseDirectory);
                    }
                    else
                    {
                        courseDirectory = moduleLocation + "\\" + directory.Name;
                        cc = ReadConfig(false, courseDirectory);
                    }

                    // A null here means ReadConfig could not find or parse the config, so the
                    // module is left out of the list.
                    if (cc != null)
                    {
                        var imgUri = new BitmapImage();
                        // WPF requires UriSource to be set between BeginInit and EndInit. Setting
                        // it after EndInit would not load the image.
                        imgUri.BeginInit();
                        // For modules whose xml folder ConvertOldCourses removed, this file is
                        // absent and the default image is used.
                        if (File.Exists(courseDirectory + "\\xml\\course.jpg"))
                        {
                            imgUri.UriSource = new Uri(courseDirectory + "\\xml\\course.jpg", UriKind.Absolute);
                        }
                        else
                        {
                            imgUri.UriSource = new Uri(_quatetroRegistry.QuatetroLocation + "\\QUATETRO_APP\\media\\default.jpg", UriKind.Absolute);
                        }

                        imgUri.EndInit();
                        cc.Icon = imgUri;

                        pluginList.Add(cc);
                    }
                }
            }
            catch (IOException ex)
            {
                var message =
                    $"Player cannot be opened.{Environment.NewLine}There is a problem reading the course configuration files in {moduleLocation}.";

                _customLogger.Log(message, Category.Exception, Priority.Medium);
                _customLogger.LogException(ex);

                // The shutdown is tied to the reply to the error message published next. After
                // this block the method still returns the courses read before the failure.
                _eventAggregator.GetEvent<MessageReplyEvent>().Subscribe(e => Application.Current.Shutdown());
                _eventAggregator.GetEvent<MessageEvent>().Publish(new Message
                {
                    InformationalMessage = message,
                    MessageBoxButton = MessageBoxButton.OK,
                    MessageBoxImage = MessageBoxImage.Error
                });
            }
            catch (Exception sx)
            {
                // Any error other than IOException returns null instead of a list, so callers must
                // handle a null result.
                _customLogger.LogException(sx);
                return null;
            }

            return pluginList;
        }

        /// <summary>
        /// Reads the course config xml files to load in course configurations, loading in the version, toolsVersion,
        /// date the course was published, name of course, code, author, duration, locale variations and course questions
        /// </summary>
        /// <param name="isBuiltInCourse">Course is found in the course library</param>
        /// <param name="courseDirectory">Specific directory to the module</param>
        /// <returns>
        /// course_config file containing data about a specific module
        /// </returns>
        public Icourse_config ReadConfig(bool isBuiltInCourse, string courseDirectory)
        {
            string filePath;
            List<string> locales = null;
            course_config cc;
            try
            {
                if (isBuiltInCourse)
                {
                    //get list of available locales
                    locales = GetLocales(courseDirectory);

                    // If GetLocales finds no xml_ folders, locales[0] throws, and the catch below
                    // logs a warning and returns null. The first folder in file-system enumeration
                    // order supplies the main config.
                    filePath = courseDirectory + "\\xml_" + locales[0] + "\\config.xml";
                }
                else
                {
                    filePath = courseDirectory + "\\xml\\config.xml";
                }
            }
            catch (Exception)
            {
                _customLogger.Log($"Attempted to load config.xml but it was not found at {courseDirectory}.", Category.Warn, Priority.Low);
                return null;
            }

            XElement config;
            try
            {
                config = LoadXElement(filePath);
            }
            catch (Exception)
            {
                // A missing or malformed config.xml returns null without logging.
                return null;
            }

            if(locales == null)
            {
                // Non-built-in modules list their locales inside config.xml as <locale> elements,
                // each element's text being one locale code.
                var locs = config?.Descendants("locale");

                locales = new List<string>();
                if(locs != null)
                {
                    locales.AddRange(locs.Select(loc => loc.Value));
                }
            }

            var elements = config != null ? config.Descendants().ToList() : null;

            // The tools version is read from a version attribute on ToolsVersion and falls back to
            // the element's text when the attribute is absent.
            var oldConfig = elements?.FirstOrDefault(m => m.Name.LocalName == "ToolsVersion");
            // Each field is the first element in document order with that local name, searched at
            // any depth and regardless of namespace. A missing element leaves the field null.
            cc = new course_config
            {
                Version = elements?.FirstOrDefault(m => m.Name.LocalName == "version")?.Value,
                ToolsVersion = oldConfig?.Attribute("version")?.Value ?? oldConfig?.Value,
                Date = elements?.FirstOrDefault(m => m.Name.LocalName == "date")?.Value,
                Name = elements?.FirstOrDefault(m => m.Name.LocalName == "name")?.Value,
                Code = elements?.FirstOrDefault(m => m.Name.LocalName == "code")?.Value,
                Questions = elements?.FirstOrDefault(m => m.Name.LocalName == "questions")?.Value,
                Author = elements?.FirstOrDefault(m => m.Name.LocalName == "author")?.Value,
                Duration = elements?.FirstOrDefault(m => m.Name.LocalName == "duration")?.Value,
                DefaultLocale = elements.Any(m => m.Name.LocalName == "platformVersion")
                                ? elements?.FirstOrDefault(m => m.Name.LocalName == "locale")?.Value
                                : elements?.FirstOrDefault(m => m.Name.LocalName == "defaultlocale")?.Value
            };

            foreach (var loc in locales)
            {
                // The locale is recorded even if its locale config then fails to load, so Locales
                // can list more entries than Configs.
                cc.Locales.Add(loc);
                try
                {
                    filePath = courseDirectory + "\\locale\\" + loc + "\\xml\\config.xml";

                    XElement localeConfig;
                    try
                    {
                        localeConfig = LoadXElement(filePath);
                    }
                    catch (Exception)
                    {
                        // A locale whose locale\<loc>\xml\config.xml cannot be loaded is skipped,
                        // and the remaining locales are still read.
                        continue;
                    }

                    // Element looks only at direct children of the root, unlike the Descendants
                    // searches above. A missing name falls back to the course name, and missing
                    // text fields become empty strings.
                    var cl = new LocaleConfigs
                    {
                        Locale = loc,
                        Name = localeConfig.Element("name")?.Value ?? cc.Name,
                        ReadingLevel = localeConfig.Element("reading")?.Value ?? "",
                        Audience = localeConfig.Element("audience")?.Value ?? "",
                        Level = localeConfig.Element("level")?.Value ?? "",
                        Count = localeConfig.Element("count")?.Value ?? "",
                        Duration = localeConfig.Element("duration")?.Value ?? "",
                        Description = localeConfig.Element("description")?.Value ?? ""
                    };

                    if (isBuiltInCourse)
                    {
                        // This load is not wrapped like the one above, so a missing
                        // xml_<loc>\config.xml reaches the outer catch and makes the whole course
                        // null.
                        var localeVersionConfig = LoadXElement(courseDirectory + "\\xml_" + loc + "\\config.xml");
                        var localeVersionValues = localeVersionConfig?.Descendants().ToList();
                        if (localeVersionValues != null)
                        {
                            cl.Version = localeVersionValues.FirstOrDefault(m => m.Name.LocalName == "version")?.Value;
                        }
                    }

                    foreach (var x in localeConfig.Descendants("comp"))
                    {
                        cl.Comps.Add(x.Value);
                    }

                    cc.Configs.Add(cl);
                }
                catch (Exception ex)
                {
                    _customLogger.LogException(ex);
                    // Any other failure while building one locale discards the entire course
                    // rather than only that locale.
                    return null;
                }
            }

            return cc;
        }


        /// <summary>
        /// Reads only the xml_&lt;locale&gt;\config.xml of one module and fills the top-level
        /// fields. ToolsVersion, Locales, Configs and Icon stay unset, and any exception yields
        /// null.
        /// </summary>
        public Icourse_config ReadConfigForLocale(string moduleDirectory, string locale)
        {
            var filePath = moduleDirectory + "\\xml_" + locale + "\\config.xml";

            try
            {
                var localeConfig = LoadXElement(filePath);


                var elements = localeConfig?.Descendants().ToList();

                var cc = new course_config
                {
                    Version = elements?.FirstOrDefault(m => m.Name.LocalName == "version")?.Value,
                    Date = elements?.FirstOrDefault(m => m.Name.LocalName == "date")?.Value,
                    Name = elements?.FirstOrDefault(m => m.Name.LocalName == "name")?.Value,
                    Code = elements?.FirstOrDefault(m => m.Name.LocalName == "code")?.Value,
                    Questions = elements?.FirstOrDefault(m => m.Name.LocalName == "questions")?.Value,
                    Author = elements?.FirstOrDefault(m => m.Name.LocalName == "author")?.Value,
                    Duration = elements?.FirstOrDefault(m => m.Name.LocalName == "duration")?.Value,
                    DefaultLocale = elements.Any(m => m.Name.LocalName == "platformVersion")
                                ? elements?.FirstOrDefault(m => m.Name.LocalName == "locale")?.Value
                                : elements?.FirstOrDefault(m => m.Name.LocalName == "defaultlocale")?.Value
                };

                return cc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Derived classes can override this to supply XML from another source. Every config read
        /// in this class passes through it.
        /// </summary>
        protected virtual XElement LoadXElement(string uri)
        {
            return XElement.Load(uri);
        }

        /// <summary>
        /// Checks the module's local directories to compile a list of available locales
        /// </summary>
        /// <returns>A list of strings of locales found in the module's xml_ directories</returns>
        protected virtual List<string> GetLocales(string courseDirectory)
        {
            var loc = new List<string>();
            var moduleDirectory = new DirectoryInfo(courseDirectory);
            if (!moduleDirectory.Exists)
            {
                // Creating a missing directory means a nonexistent path returns an empty list,
                // which then makes ReadConfig return null.
                moduleDirectory.Create();
            }

            foreach (var directory in moduleDirectory.GetDirectories())
            {
                var isLocaleDirectory = directory.Name.StartsWith("xml_");
                if (isLocaleDirectory)
                {
                    // Strips the four-character "xml_" prefix, so "xml_en-US" yields "en-US".
                    loc.Add(directory.Name.Substring(4));
                }
            }

            return loc;
        }

        /// <summary>
        /// Moves a module's shared xml folder into one xml_&lt;locale&gt; copy per folder under
        /// locale. For example, locale\en and locale\fr plus xml\config.xml give xml_en\config.xml
        /// and xml_fr\config.xml, and xml is removed. Modules without both folders are left as they
        /// are.
        /// </summary>
        private void ConvertOldCourses()
        {
            var pluginDirectory = new DirectoryInfo(_quatetroRegistry.ModuleLocation);
            if (!pluginDirectory.Exists)
            {
                pluginDirectory.Create();
            }

            foreach (var directory in pluginDirectory.GetDirectories())
            {
                if (directory.Name != "UAAMX" && directory.Name != "UAMX")
                {
                    var localeDir = new DirectoryInfo(_quatetroRegistry.ModuleLocation + "\\" + directory.Name + "\\locale");
                    if (localeDir.Exists)
                    {
                        var localeList = localeDir.GetDirectories().Select(localeDir => localeDir.Name).ToList();
                        var oldPath = _quatetroRegistry.ModuleLocation + "\\" + directory.Name + "\\xml";
                        if (Directory.Exists(oldPath))
                        {
                            // Only the files directly in xml are listed and copied. Existing files
                            // in the target folders are overwritten.
                            var files = Directory.GetFiles(oldPath);

                            foreach (var locale in localeList)
                            {
                                var basePath = $"{_quatetroRegistry.ModuleLocation}\\{directory.Name}\\xml_{locale}";
                                Directory.CreateDirectory(basePath);

                                foreach (var file in files)
                                {
                                    File.Copy(file, basePath + "\\" + Path.GetFileName(file), true);
                                }
                            }

                            // Deleted only after every locale got its copy; with an empty "locale"
                            // folder nothing is copied and "xml" is kept.
                            if (localeList.Count > 0)
                            {
                                Directory.Delete(oldPath, true);
                            }
                        }
                        
                    }
                }
            }
            
        }
    }
}
