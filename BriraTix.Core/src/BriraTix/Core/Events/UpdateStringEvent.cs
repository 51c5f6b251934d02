using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event to Update the String Reference
/// </summary>
public class UpdateStringEvent : PubSubEvent<string>
{
}
