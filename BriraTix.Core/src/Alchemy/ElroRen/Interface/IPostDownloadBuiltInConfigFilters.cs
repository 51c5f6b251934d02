/*
 * Picks downloaded built-in courses from a download list, then filters installed module
 * directories by creator courses.
 */
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace BriraTix.Core.Interface
{
    public interface IPostDownloadBuiltInConfigFilters
    {
        List<string> GetDownloadedBuiltInCourses(ObservableCollection<IDbCourse> coursesToDownload);

        DirectoryInfo[] FilterDownloadedBuiltInCourses(IEnumerable<string> creatorCourses,
            DirectoryInfo[] installedModules);
    }
}
