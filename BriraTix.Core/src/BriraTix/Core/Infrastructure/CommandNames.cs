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
    ChangeAutoCourseDownloadsViewCommand,
    UpdateFacilitator,
    Sessions,
    Help,

    /// <summary>
    /// The short names the message file uses for the same commands.
    /// </summary>
    Main = MainPlayVideoCommand,
    Report = ReportsGetReportCommand,
    DateRange = ReportsGetDateRangeViewCommand,
    DownloadZip = DownloadZipRecordsCommand,
    AutoViewLink = ChangeAutoCourseDownloadsViewCommand
}
