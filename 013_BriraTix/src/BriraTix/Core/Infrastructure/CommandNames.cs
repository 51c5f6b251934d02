namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Names of commands shared between modules.
/// </summary>
public enum CommandNames
{
    /// <summary>
    /// Members are numbered 0 to 4 in declaration order.
    /// </summary>
    MainPlayVideoCommand,
    ReportsGetReportCommand,
    ReportsGetDateRangeViewCommand,
    DownloadZipRecordsCommand,
    ChangeAutoCourseDownloadsViewCommand
}
