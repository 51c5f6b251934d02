/*
 * Treats two course reports as duplicates when their JSON serializations are equal strings. The
 * result is false whenever the current report serializes to null.
 */
using Alchemy.WebView.Helpers;
using Alchemy.WebView.Models;

namespace BriraTix.Player.Helpers
{
    public class CourseReportDuplicateHelper
    {
        public static bool CheckForDuplicateCourseIds(CourseReportModel newCourseReport,
            CourseReportModel currentCourseReport)
        {
            var reportOne = JsonHelpers.Serialize(newCourseReport);

            var reportTwo = JsonHelpers.Serialize(currentCourseReport);

            if ((reportTwo != null) && (reportTwo.Equals(reportOne)))
            {
                return true;
            }

            return false;
        }
    }
}
