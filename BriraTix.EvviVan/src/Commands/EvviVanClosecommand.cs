/*
 * Closes the EvviVan child window. If the "CPRegionName" region exists, its first view is removed,
 * and then CloseChildWindow is called. Exceptions are logged and not rethrown.
 */
using System;
using System.Linq;
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.EvviVan.Commands
{
    public class EvviVanClosecommand : IEvviVanClosecommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public EvviVanClosecommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = customLogger;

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
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var region = _regionManager.Regions["CPRegionName"];
                    var authview = _containerProvider.Resolve<EvviVanView>();

                    // Only the first view is removed, and an empty region is left as it is.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                }
                // CloseChildWindow sits outside the region check, so it is called whether or not
                // the region is registered.
                IShowChildWindow showWindow = _containerProvider.Resolve<IShowChildWindow>();
                showWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);

            }
        }
    }
}
