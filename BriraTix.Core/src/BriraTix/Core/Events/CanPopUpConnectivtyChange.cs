using Prism.Events;

namespace BriraTix.Core.Events;

/// <summary>
/// Event for can popup the connectivity change
/// </summary>
public class CanPopUpConnectivtyChange : PubSubEvent<bool>
{
}
