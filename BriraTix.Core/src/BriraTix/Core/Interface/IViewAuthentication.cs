using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Shows the sign-in view in a region.
    /// </summary>
    public interface IViewAuthentication
    {
        void LoadAuthentication(IRegion region, IContainerProvider containerProvider, bool showAllVisible = true);
    }
}
