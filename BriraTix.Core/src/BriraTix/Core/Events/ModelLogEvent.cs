using BriraTix.Core.Interface;
using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event that is published to the prism event aggregator to allow testing of prism event aggregator and event listeners.
/// </summary>
public class ModelLogEvent : PubSubEvent<IModelBase>
{
}
