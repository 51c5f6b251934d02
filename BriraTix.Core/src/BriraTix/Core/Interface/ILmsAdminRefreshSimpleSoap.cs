/*
 * Declares refreshing LMS settings, given the Prism container provider.
 */
using Prism.Ioc;

namespace BriraTix.Core.Interface
{
    public interface ILmsAdminRefreshSimpleSoap
    {
        void RefreshLmsSettings(IContainerProvider containerProvider);
    }
}
