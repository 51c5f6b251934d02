/*
 * One entry of the player's CoursePlaylistList: the course code, title and type, the company and
 * subtitle files, the launch file, course, subtitle and default locales, start and end times held
 * as strings, an int feedback number, and response and game-show flags.
 */
namespace BriraTix.Core.Interface
{
    public interface IPlylist
    {
        string CompanyFile { get; set; }
        string SubtitleCompanyFile { get; set; }
        string CourseCode { get; set; }
        string CourseDefaultLocale { get; set; }
        string CourseEndTime { get; set; }
        string CourseLocale { get; set; }
        string CourseStartTime { get; set; }
        string CourseTitle { get; set; }
        string CourseType { get; set; }
        string CourseSubtitleLocale { get; set; }
        bool IsGameShowSelected { get; set; }
        int CourseFBNum { get; set; }
        bool CourseResponse { get; set; }
        string LaunchFile { get; set; }
    }
}
