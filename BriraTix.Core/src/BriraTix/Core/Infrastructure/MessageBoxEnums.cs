namespace BriraTix.Core.Infrastructure;

/// <summary>
/// The Message Box icon.
/// </summary>
public enum CustomMessageBoxIcon
{
    /// <summary>
    /// Error is 0 and is the default. Values follow declaration order.
    /// </summary>
    Error,
    Information,
    Question,
    UpdateGreen, // Only added for the Quatetro Update window--we use the color green meaning all quatetro services started successfully.
    UpdateRed, // Only added for the Quatetro Update window--we use the color' red meaning not all Quatetro services started successfully.
    Warning
}

/// <summary>
/// The Message Box Result.
/// </summary>
public enum CustomMessageBoxResult
{
    /// <summary>
    /// None is 0, so an unset result reads as None.
    /// </summary>
    None, 
    OK, 
    Cancel, 
    Abort, 
    Retry, 
    Ignore, 
    Yes, 
    No, 
    Restart, 
    Exit,
    FirstButton,
    SecondButton,
    StopCourses
}
