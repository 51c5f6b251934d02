/*
 * Closes the facilitator admin popup. If the "CPRegionName" region exists and holds a view, its
 * first view is removed, and then the child-window service resolved from the container closes the
 * window.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System.Linq;
using System;


namespace BriraTix.Facilitator.Commands
{
    public class FacilitatorAdminCloseCommand : IFacilitatorAdminCloseCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public FacilitatorAdminCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {

            // The name is checked first so that the indexer below is only used for a region that
            // is registered.
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                IRegion iregion = _regionManager.Regions["CPRegionName"];
                if (iregion.Views.Any())
                { iregion.Remove(iregion.Views.First()); }
            }

            // This runs even when no region or view was found, so the window closes on every call.
            _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
        }
    }
}
