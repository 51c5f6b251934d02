/*
 * Declares one operation that turns a course report string into a CourseReportModel.
 */
namespace BriraTix.Core.Interface
{
    public interface ICourseReport
    {
        Alchemy.WebView.Models.CourseReportModel DeserializeCourseReport(string coursereport);
    }
}
