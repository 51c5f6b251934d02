/*
 * Prism pub/sub event that delivers an IMessageReply instance to subscribers.
 */
using BriraTix.Core.Interface;
using Prism.Events;

namespace BriraTix.Core.Events;

public class MessageReplyEvent : PubSubEvent<IMessageReply>
{
}
