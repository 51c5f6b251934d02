using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BriraTix.Core.Interface;

namespace BriraTix.CourseConfig.Helpers
{
    public class PostDownloadBuiltInConfigFilters : IPostDownloadBuiltInConfigFilters
    {
        /// <summary>
        /// Get a list of downloaded built in courses.
        /// </summary>
        /// <returns>List of courses that are "alchemy"-type courses that have FileDownloaded = true.</returns>
        public List<string> GetDownloadedBuiltInCourses(ObservableCollection<IDbCourse> coursesToDownload)
        {
            // A null collection yields an empty list, not null.
            if(coursesToDownload == null)
            {
                return new List<string>();
            }

            var downloadedBuiltInCourses = new List<string>();
            foreach (var course in coursesToDownload)
            {
                // Type must equal "alchemy" exactly, including case.
                if (course.FileDownloaded && course.Type.Equals("alchemy", StringComparison.InvariantCulture))
                {
                    downloadedBuiltInCourses.Add(course.CourseID);
                }
            }

            return downloadedBuiltInCourses;
        }

        /// <summary>
        /// Filter installed modules based on built in courses.
        /// </summary>
        /// <returns>List of installed modules that matches all built in courses specified in builtInCourses parameter.</returns>
        public DirectoryInfo[] FilterDownloadedBuiltInCourses(IEnumerable<string> builtInCourses,
            DirectoryInfo[] installedModules)
        {
            // A null input yields an empty array, so no course folders are kept.
            if(builtInCourses == null || installedModules == null)
            {
                return new DirectoryInfo[] { };
            }

            var filteredConfigs = new List<DirectoryInfo>();
            foreach (var directory in installedModules)
            {
                foreach (var builtInCourse in builtInCourses)
                {
                    // match the first part of the course ID
                    var m = Regex.Match(builtInCourse, @"^.*?(?=-)");
                    // For example, ID "ABC-12" keeps the folder named "ABC", case-sensitively.
                    if (m.Success && m.Value.Equals(directory.Name, StringComparison.InvariantCulture))
                    {
                        // A folder is added once for each matching ID, so two IDs sharing a prefix
                        // add it twice.
                        filteredConfigs.Add(directory);
                    }
                }
            }

            return filteredConfigs.ToArray();
        }
    }
}
