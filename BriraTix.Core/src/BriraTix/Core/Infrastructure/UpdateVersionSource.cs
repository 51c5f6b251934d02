namespace BriraTix.Core.Infrastructure;

/// <summary>
/// Defines where a particular software version string came from.
/// </summary>
public enum UpdateVersionSource
{
    /// <summary>
    /// Local means that this reflects a version that is already installed on the current system.
    /// </summary>
    Local,

    /// <summary>
    /// Pending means that this reflects an update that is in queue
    /// </summary>
    Pending,

    /// <summary>
    /// Remote means that this reflects a version that is available on the server.
    /// </summary>
    Remote,

    /// <summary>
    /// Unknown means the software version was not able to be determined.
    /// </summary>
    Unknown
}
