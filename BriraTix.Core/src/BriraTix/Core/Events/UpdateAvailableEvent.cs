using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event raised when a new update to the system is available and ready for installation.
/// </summary>
public class UpdateAvailableEvent : PubSubEvent<bool>
{
}
