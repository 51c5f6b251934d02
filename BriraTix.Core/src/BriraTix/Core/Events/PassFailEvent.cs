using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event Class For Can Pass Fail
/// </summary>
public class PassFailEvent : PubSubEvent<bool>
{
}
