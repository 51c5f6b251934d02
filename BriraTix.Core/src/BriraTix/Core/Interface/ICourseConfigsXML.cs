/*
 * Reads course configs in three ways: all at once, one from a course directory, or one for a given
 * locale.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface;

public interface ICourseConfigsXML
{
    /// <summary>
    /// The null default means no list of downloaded built-in courses is passed.
    /// </summary>
    IEnumerable<Icourse_config> LoadConfigs(IEnumerable<string> downloadedBuiltInCourses = null);

    Icourse_config ReadConfig(bool isBuiltInCourse, string courseDirectory);

    Icourse_config ReadConfigForLocale(string moduleDirectory, string locale);
}
