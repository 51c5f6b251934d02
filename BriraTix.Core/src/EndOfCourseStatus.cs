/// <summary>
/// Passed to ICoursePlayback.GetSkipAheadCount. Values are numbered 0 to 3 by order.
/// </summary>
public enum EndOfCourseStatus
{
    Complete,
    Incomplete,
    IncompleteUploadPartialTrainingRecord,
    TransitionToNext,

    /// <summary>
    /// Other spellings of the same statuses, equal to them: the training record compares
    /// against Complete and Incomplete.
    /// </summary>
    COMPLETE = Complete,
    INCOMPLETE = Incomplete,
    INCOMPLETE_USERTRAININGCHECK = IncompleteUploadPartialTrainingRecord,
    IncompleteOverride = IncompleteUploadPartialTrainingRecord
}
