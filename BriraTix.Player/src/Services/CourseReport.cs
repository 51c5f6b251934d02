/*
 * Turns a course report JSON string into a CourseReportModel through JsonHelpers, and returns null
 * for a null string.
 */
using BriraTix.Core.Interface;
using Alchemy.WebView.Helpers;
using Alchemy.WebView.Models;

namespace BriraTix.Player.Services
{
    public class CourseReport: ICourseReport
    {
        public CourseReportModel DeserializeCourseReport(string coursereport)
        {
            return coursereport == null ? null : (CourseReportModel)JsonHelpers.Deserialize<CourseReportModel>(coursereport);
        }
    }
}
