/*
 * Pairs one course with the list of subscriptions attached to it.
 */
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IActiveCourse
    {
        Course course { get; set; }
        List<Subscription> subscription { get; set; }
    }
}
