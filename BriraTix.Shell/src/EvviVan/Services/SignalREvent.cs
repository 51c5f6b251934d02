/*
 * Generic Prism publish/subscribe event carrying a payload of type T.
 */
using Prism.Events;

namespace BriraTix.EvviVan.Services;

public sealed class SignalREvent<T> : PubSubEvent<T>;
