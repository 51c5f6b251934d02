using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event raised when detecting that a player is downloading for a Course
/// </summary>
public class DownloadingPlayerEvent : PubSubEvent<bool>
{
}
