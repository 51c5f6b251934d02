using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event raised when the download queue changes (course is added or one completes).  The event carries the count of remaining items in the queue.
/// </summary>
public class DownloadQueueChangedEvent : PubSubEvent<int>
{
}
