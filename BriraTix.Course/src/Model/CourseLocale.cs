/*
 * A plain data holder for a course's locale code, full locale name and version.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Course.Model
{
    public class CourseLocale : ICourseLocale
    {
        public string Locale { get; set; }
        public string LocaleFullName { get; set; }
        public string Version { get; set; }
    }
}
