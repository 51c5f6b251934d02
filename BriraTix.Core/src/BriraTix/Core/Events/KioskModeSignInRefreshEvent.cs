/*
 * Prism pub/sub event with a bool payload; subscribers decide its meaning.
 */
using Prism.Events;

namespace BriraTix.Core.Events;

public class KioskModeSignInRefreshEvent : PubSubEvent<bool>
{
}
