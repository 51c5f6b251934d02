/*
 * Loads built-in course configs for the given IDs through ICourseConfigsXML and merges them into
 * the shared built-in course list, replacing any entry with the same code.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Linq;
using BriraTix.Core.Interface;

namespace BriraTix.CourseConfig.Services
{
    public class AlchemyCourseRegistrar : IAlchemyCourseRegistrar
    {
        private readonly ICourseConfigsXML _courseConfigsXml;
        private readonly ObservableCollection<Icourse_config> _builtInCourseList;

        public AlchemyCourseRegistrar(
            ICourseConfigsXML courseConfigsXml, 
            ObservableCollection<Icourse_config> builtInCourseList)
        {
            _courseConfigsXml = courseConfigsXml;
            _builtInCourseList = builtInCourseList;
        }
        public void UpdateCourseRegistrations(IEnumerable<string> courseIdsToRegister)
        {
            if (courseIdsToRegister == null) return;

            // LoadConfigs gives null when the module folder cannot be read; nothing is registered.
            var courses = _courseConfigsXml.LoadConfigs(courseIdsToRegister) ?? Enumerable.Empty<Icourse_config>();
            foreach (var course in courses)
            {
                // Removing inside the foreach works only because the loop breaks straight after,
                // and only the first case-insensitive match is dropped. For example, an existing
                // "abc" is removed and the loaded "ABC" is appended at the end.
                foreach (var registeredCourse in _builtInCourseList)
                {
                    if (registeredCourse.Code.Equals(course.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        _builtInCourseList.Remove(registeredCourse);
                        break;
                    }
                }
                // Added whether or not a match was found, so a new code simply extends the list.
                _builtInCourseList.Add(course);
            }
        }
    }
}
