/*
 * Hands out event T from an injected Prism event aggregator on each Resolve call.
 */
using BriraTix.Core.Interface;
using Microsoft.Practices.Prism.Events;

namespace BriraTix.Core.Prism.Infrastructure
{
    /// <summary>
    /// The new() constraint matches what the aggregator's GetEvent&lt;T&gt; demands so it can
    /// create the event on first request.
    /// </summary>
    public class EventAggregatorResolver<T> : IEventAggregatorResolver<T>
        where T : EventBase, new()
    {
        private readonly IEventAggregator _eventAggregator;

        public EventAggregatorResolver(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public T Resolve()
        {
            return _eventAggregator.GetEvent<T>();
        }
    }
}
