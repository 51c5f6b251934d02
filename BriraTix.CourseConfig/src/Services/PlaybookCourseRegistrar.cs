/*
 * Registers downloaded playbook courses into the shared playbook list, taking code, version and
 * locale from each course file name. Entries are grouped by course code. A new code gets a fresh
 * course_config, a new locale is appended, and a different version of a known locale replaces that
 * locale's LocaleConfigs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Alchemy.Player.Domain;
using Alchemy.Player.Domain.Interfaces.Repositories;
using BriraTix.Core.Interface;
using BriraTix.CourseConfig.Model;

namespace BriraTix.CourseConfig.Services
{
    public class PlaybookCourseRegistrar : IPlaybookCourseRegistrar
    {
        private readonly ObservableCollection<Icourse_config> _playbookCourseList;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroRegistry _quatetroRegistry;
        private readonly ICourseRepository _courseRepository;
        private readonly IQuatetroConfig _quatetroConfig;

        public PlaybookCourseRegistrar(
            IQuatetroRegistry quatetroRegistry,
            ICourseRepository courseRepository,
            ICustomLogger customLogger,
             ObservableCollection<Icourse_config> playbookCourseList,
            IQuatetroConfig quatetroConfig)
        {
            _quatetroRegistry = quatetroRegistry;
            _courseRepository = courseRepository;
            _customLogger = customLogger;
            _playbookCourseList = playbookCourseList;
            _quatetroConfig = quatetroConfig;
        }

        public void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister)
        {
            if (courseIdsToRegister == null) return;

            var courseFiles = _courseRepository.GetAllDownloadedPlaybookCourses();

            // Matches CourseID exactly and case-sensitively against the given IDs; the ID list is
            // scanned once per downloaded course.
            var playbookCoursesCourses = courseFiles.Where(x => courseIdsToRegister.Any(y => y == x.CourseID));

            foreach (var course in playbookCoursesCourses)
            {
                UpdateCourseRegistration(course);
            }
        }

        private void UpdateCourseRegistration(Course playbookCourse)
        {
            // The configured startup locale is read for every course but used only when a new
            // course_config is created.
            var defaultLocale = _quatetroConfig.getConfigValue("//startup/locale");
            var fileCoursePath = playbookCourse.CourseFiles.Name;
            var courseLocation = Path.Combine(_quatetroRegistry.ClientMediaLocation, fileCoursePath);     
            // The name needs at least three '_' parts. For example, "ABC_2_en-US.zip" gives code
            // "ABC", version "2" and locale "en-US", and any parts after the third are ignored.
            // This parsing runs before the try, so its exceptions are not logged here and reach
            // the caller.
            var courseNameComponents = fileCoursePath.Split('_');
            var courseCode = courseNameComponents[0];
            var courseVersion=courseNameComponents[1];
            var courseLocale = Path.GetFileNameWithoutExtension(courseNameComponents[2]);

            if (!File.Exists(courseLocation)) return;

            try
            {
                var localeConfigs = new LocaleConfigs
                {
                    Locale = courseLocale,
                    Version = courseVersion
                };
                
                Icourse_config currentCourseConfig = _playbookCourseList.FirstOrDefault(p => p.Code == courseCode);

                if (currentCourseConfig is null)
                {
                    currentCourseConfig = new course_config
                    {
                        Code = courseCode,
                        DefaultLocale = defaultLocale,
                        Version = courseVersion,
                        Locales = new ArrayList {courseLocale},
                        Configs = new ArrayList {localeConfigs}
                    };

                    _playbookCourseList.Add(currentCourseConfig);
                    // A new course starts with a single locale and returns at once, so the
                    // duplicate checks below do not apply to it.
                    return;
                }

                // Finding the same locale and version means this file was registered before, so
                // nothing changes.
                var isLocaleAndVersionExistent = currentCourseConfig.Configs.OfType<LocaleConfigs>().Any(obj => obj.Locale == courseLocale && obj.Version == courseVersion);
                if (isLocaleAndVersionExistent) return;
                
                var isLocaleExistent = currentCourseConfig.Configs.OfType<LocaleConfigs>().Any(obj => obj.Locale == courseLocale && obj.Version != courseVersion);
                if (isLocaleExistent)
                {
                    // Every LocaleConfigs with this locale but another version is replaced in
                    // place. Locales is left as it is, and the course-level Version keeps its
                    // first value.
                    for (var i = 0; i < currentCourseConfig.Configs.Count; i++)
                    {
                        if (currentCourseConfig.Configs[i] is LocaleConfigs localeConfig)
                        {
                            if (currentCourseConfig.Configs[i] is LocaleConfigs && localeConfig.Version != localeConfigs.Version && localeConfig.Locale == localeConfigs.Locale) currentCourseConfig.Configs[i] = localeConfigs;
                        }
                    }
                    
                    return;
                }
                
                // Reached only for a locale not yet in Configs, so Locales and Configs grow
                // together, for example by adding "fr-FR" next to "en-US".
                currentCourseConfig.Locales.Add(courseLocale);
                currentCourseConfig.Configs.Add(localeConfigs);
            }
            catch (Exception e)
            {
                _customLogger.LogException(e);
            }
        }
    }
}
