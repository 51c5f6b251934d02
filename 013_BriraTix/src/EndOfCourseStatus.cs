/// <summary>
/// Passed to ICoursePlayback.GetSkipAheadCount. Values are numbered 0 to 2 by order.
/// </summary>
public enum EndOfCourseStatus
{
    Complete,
    Incomplete,
    IncompleteUploadPartialTrainingRecord
}
