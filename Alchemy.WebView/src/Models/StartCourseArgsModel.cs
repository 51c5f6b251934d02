/*
 * Collects every start-course setting and flattens them into a positional object array, so they
 * can be passed on as a list of arguments.
 */
namespace Alchemy.WebView.Models;

public class StartCourseArgsModel
{
    public string CourseDataUrl { get; set; }

    public string CourseDataSubUrl { get; set; }

    public string TemplatesUrl { get; set; }

    public string CourseBaseUrl { get; set; }

    public string CourseBaseSubUrl { get; set; }

    public string ManifestUrl { get; set; }

    public string PlayMode { get; set; }

    public string VideoUrl { get; set; }

    public bool? VideoCaptions { get; set; }

    public int? RemediationCount { get; set; }

    public bool? GameShowEnabled { get; set; }
        
    public bool? RemediationPrevention { get; set; }

    public string Locale { get; set; }

    public string UiLocale { get; set; }

    public int PassingPercentage { get; set; }

    public string ActivityBarUserFormat { get; set; }

    public bool? AudienceResponse { get; set; }

    public bool? AudienceResponseAutoClose { get; set; }

    public int? AudienceResponseAutoCloseInterval { get; set; }

    public bool ShowSkip { get; set; }

    public bool DebugMode { get; set; }

    public bool Previewer { get; set; }

    public string PrimaryCourseVersion { get; set; }
        
    public string SubtitleCourseVersion { get; set; }

    public string LocalFontPath { get; set; }

    public string SubLocale { get; set; }

    /// <summary>
    /// Builds a new 26-element array on each call, in a fixed order that differs from the
    /// declaration order. For example, CourseBaseUrl is index 0, PassingPercentage is index 13 and
    /// VideoCaptions is index 20. Only position identifies each value, so inserting or reordering
    /// entries shifts every later index, and any receiver must read them in this order. Unset
    /// nullable settings appear as null, and int and bool values are boxed.
    /// </summary>
    public object[] GetArgsObject() =>
        [
            CourseBaseUrl, CourseBaseSubUrl, CourseDataUrl, CourseDataSubUrl, TemplatesUrl
            , ManifestUrl, PlayMode, VideoUrl, RemediationCount, GameShowEnabled, RemediationPrevention
            , Locale, UiLocale, PassingPercentage, ActivityBarUserFormat, AudienceResponse
            , AudienceResponseAutoClose, AudienceResponseAutoCloseInterval, ShowSkip, DebugMode
            , VideoCaptions, Previewer, PrimaryCourseVersion, SubtitleCourseVersion, LocalFontPath
            , SubLocale
        ];
}
