/*
 * View-model contract for automatic course update settings: the selected option in display and raw
 * form, plus window start and end times as strings.
 */
namespace BriraTix.Core.Interface;

public interface ICourseDownloadSettingsViewModel
{
    string SelectedAutomaticCourseUpdates { get; set; }
    string RawSelectedAutomaticCourseUpdates { get; set; }
    string SelectedAutomaticUpdatesStartTime { get; set; }
    string SelectedAutomaticUpdatesEndTime { get; set; }
}
