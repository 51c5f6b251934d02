using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event published when an item requests the Prism Event Aggregator.
/// </summary>
public class SubscribeToPrismEvent : PubSubEvent<ThreadOption>
{
}
