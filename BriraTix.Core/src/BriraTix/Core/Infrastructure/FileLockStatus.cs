namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Lock status of a file
/// </summary>
public enum FileLockStatus
{
    /// <summary>
    /// Zero is None, so default(FileLockStatus) means no lock problem.
    /// </summary>
    None = 0, 
    FileNotFound = -1, //File not found.
    FileLocked = -2  //File locked with other user.
}
