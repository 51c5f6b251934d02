/*
 * A plain course record implementing IPlylist, with no logic of its own. CompanySpecificModel
 * reads CompanyFile to decide what to open, and LaunchFile when the content is zipped.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Player.Model;

public class Plylist : IPlylist
{
    public string CourseCode { get; set; }
        
    public string CourseLocale { get; set; }
    public string CourseDefaultLocale { get; set; }
    public string CourseTitle { get; set; }
    public string CourseType { get; set; }
    public string CourseStartTime { get; set; }
    public string CourseEndTime { get; set; }
    public string CompanyFile { get; set; }
    public string SubtitleCompanyFile { get; set; }
    public string CourseSubtitleLocale { get; set; }
    public bool IsGameShowSelected { get; set; }
    public int CourseFBNum { get; set; }
    public bool CourseResponse { get; set; }
    public string LaunchFile { get; set; }
}
