/*
 * Contract for scheduled automatic course downloads: an enable flag, an in-window progress flag,
 * the scheduled course list, a current time, window start and end times as strings, and calls to
 * stop all downloads or reset the timer.
 */
using System;
using System.Collections.Generic;

namespace BriraTix.Core.Interface;

public interface IAutomaticCourseUpdates
{
    bool ExecuteAutomaticCourseDownloads { get; set; }
    bool AutoDownloadWindowInProgress { get; }
    List<IDbCourse> ScheduledAutomaticUpdates { get; }
    DateTime Now { get; }
    string AutomaticUpdatesStartTime { get; }
    string AutomaticUpdatesEndTime { get; }
    string AutomaticCourseUpdates { get; }
    bool StartUpDownloadsExecuted { get; set; }

    void StopAllAutomaticCourseDownloads();

    void ResetAutomaticDownloadTimer();
}
