/*
 * Produces a T on demand; covariant, so an IResolver<Derived> serves as an IResolver<Base>.
 */
namespace BriraTix.Core.Interface
{
    public interface IResolver<out T>
    {
        T Resolve();
    }
}
