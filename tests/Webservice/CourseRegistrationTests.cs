using System.IO;
using System.Linq;
using BriraTix.CourseConfig.Helpers;
using BriraTix.Tests.Libs;
using Xunit;

namespace BriraTix.Tests.Webservice
{
    /// <summary>
    /// What decides which downloaded courses are registered. The registrars themselves make course
    /// configs, whose cover image is a WPF type, so they do not run here.
    /// </summary>
    public class CourseRegistrationTests
    {
        [Theory]
        [InlineData("UABC-en-US", new[] { "UABC" })]
        [InlineData("UXYZ-en-US", new string[0])]
        public void Only_the_module_folders_of_downloaded_built_in_courses_are_read(string downloaded, string[] expected)
        {
            using var temp = new TempFolder();
            Directory.CreateDirectory(temp.Combine("UABC"));
            Directory.CreateDirectory(temp.Combine("UDEF"));

            var folders = new PostDownloadBuiltInConfigFilters()
                .FilterDownloadedBuiltInCourses(new[] { downloaded }, new DirectoryInfo(temp.Path).GetDirectories());

            Assert.Equal(expected, folders.Select(f => f.Name));
        }
    }
}
