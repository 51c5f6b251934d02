/*
 * Prism event carrying MessageBoxEventParameters: titles, text, icons, buttons and completion
 * callback.
 */
using Prism.Events;

namespace BriraTix.Core.Events;

public class MessageBoxEvent : PubSubEvent<MessageBoxEventParameters>
{
}
