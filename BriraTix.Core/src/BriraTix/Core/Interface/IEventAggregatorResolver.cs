/*
 * Contract for obtaining one Prism event of type T on request.
 */
using Microsoft.Practices.Prism.Events;

namespace BriraTix.Core.Interface
{
    public interface IEventAggregatorResolver<out T> where T : EventBase
    {
        T Resolve();
    }
}
