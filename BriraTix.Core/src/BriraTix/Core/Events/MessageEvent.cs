/*
 * Prism pub/sub event that delivers an IMessage instance to subscribers.
 */
using BriraTix.Core.Interface;
using Prism.Events;

namespace BriraTix.Core.Events;

public class MessageEvent : PubSubEvent<IMessage>
{
}
