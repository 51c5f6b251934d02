/*
 * Closes the admin update dialog by removing the view currently in the CPRegionName region and
 * then asking the child window service to close the window; exceptions are logged and swallowed.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.LMS.Commands
{
    public class LmsAdminUpdateCloseCommand : ILmsAdminUpdateCloseCommand
    {
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        public LmsAdminUpdateCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
            try
            {
                // Checking the name first lets the window still close when the region was never
                // created, because the indexer would throw.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    // Only the first view is removed; any further views stay in the region.
                    if (region.Views.Any())
                        region.Remove(region.Views.First());

                }
                _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _containerProvider.Resolve<ICustomLogger>().LogException(ex);
            }
        }
    }
}
