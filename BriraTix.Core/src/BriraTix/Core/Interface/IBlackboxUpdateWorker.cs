namespace BriraTix.Core.Interface;


/// <summary>
/// This interface defines an update worker used by the 
/// Blackbox project.  It's responsibilities are to 
/// unpack a Blackbox update payload and to start the
/// update worker for another payload, crating a 
/// synchronously executed set of updates.
/// </summary>
public interface IBlackboxUpdateWorker : IUpdateWorker
{

    /// <summary>
    /// Implements the Unpack() functionality.  Generally speaking, this function
    /// looks at the file being processed and unpacks the Blackbox update
    /// and resets the default job to another update worker to run.
    /// </summary>
    /// <returns>True if the unpack completed successfully, false otherwise.</returns>
    bool Unpack();
}
