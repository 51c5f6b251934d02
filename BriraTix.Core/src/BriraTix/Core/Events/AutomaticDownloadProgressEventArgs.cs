/*
 * Payload for AutomaticDownloadProgressEvent: a status string plus an integer percent.
 */
namespace BriraTix.Core.Events;

public class AutomaticDownloadProgressEventArgs
{
    public string Status { get; set; }
    public int Percent { get; set; }
}
