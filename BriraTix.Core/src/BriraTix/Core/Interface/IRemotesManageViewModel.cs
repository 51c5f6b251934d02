/*
 * Declares no members, so the interface serves only as a distinct type.
 */
namespace BriraTix.Core.Interface
{
    public interface IRemotesManageViewModel
    {
    }
}
