using System;

namespace BriraTix.Webservice.Events;
/// <summary>
/// Class DownloadCompletedEvent.
/// Implements the <see cref="EventArgs" />
/// </summary>
/// <seealso cref="EventArgs" />
public class DownloadCompletedEvent: EventArgs
{   
    /// <summary>
    /// Gets the error.
    /// </summary>
    /// <value>The error.</value>
    public Exception Error { get; }
    /// <summary>
    /// Gets a value indicating whether this <see cref="DownloadCompletedEvent"/> is cancelled.
    /// </summary>
    /// <value><c>true</c> if cancelled; otherwise, <c>false</c>.</value>
    public bool Cancelled { get; }
    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadCompletedEvent"/> class.
    /// </summary>
    /// <param name="error">The error.</param>
    /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
    public DownloadCompletedEvent(Exception error, bool cancelled = false) 
    {

        Error = error;
        Cancelled = cancelled;
    }

 
}

/// <summary>
/// Class DownloadProgressChangedEvent.
/// Implements the <see cref="EventArgs" />
/// </summary>
/// <seealso cref="EventArgs" />
public class DownloadProgressChangedEvent : EventArgs {
    /// <summary>
    /// Gets the progress percentage.
    /// </summary>
    /// <value>The progress percentage.</value>
    public int ProgressPercentage { get; }
    /// <summary>
    /// Gets the bytes received.
    /// </summary>
    /// <value>The bytes received.</value>
    public long BytesReceived { get; }
    /// <summary>
    /// Gets the total bytes to receive.
    /// </summary>
    /// <value>The total bytes to receive.</value>
    public long TotalBytesToReceive { get; }
    /// <summary>
    /// Initializes a new instance of the <see cref="DownloadProgressChangedEvent"/> class.
    /// </summary>
    /// <param name="progressPercentage">The progress percentage.</param>
    /// <param name="bytesReceived">The bytes received.</param>
    /// <param name="totalBytesToReceive">The total bytes to receive.</param>
    public DownloadProgressChangedEvent(int progressPercentage, long bytesReceived, long totalBytesToReceive)
    {
        ProgressPercentage = progressPercentage;
        BytesReceived = bytesReceived;
        TotalBytesToReceive = totalBytesToReceive;
    }
}
