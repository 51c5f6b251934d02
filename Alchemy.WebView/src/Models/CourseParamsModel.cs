/*
 * Bundles course data, URLs, interaction context and optional playback settings; the nullable
 * fields stay null when unset instead of defaulting to zero or false.
 */
namespace Alchemy.WebView.Models;

public class CourseParamsModel
{
    public string CourseData { get; set; }

    public string FrameworkUrl { get; set; }

    public string CourseBaseUrl { get; set; }

    public string InteractionContext { get; set; }

    public string VideoUrl { get; set; }

    public int? RemediationCount { get; set; }

    public bool? GameShowEnabled { get; set; }

    public bool? DumpChumpEnabled { get; set; }

    public string DubLocaleData { get; set; }
}
