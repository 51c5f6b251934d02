/*
 * Closes the display admin update child window. It takes the first view out of the region named
 * CPRegionName when that region exists, then asks the resolved IShowChildWindow to close the
 * window. Any exception from either step is logged and not raised to the caller.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Linq;
using BriraTix.Display.View;
using Prism.Regions;

namespace BriraTix.Display.Commands;

internal class DisplayAdminUpdateCloseCommand : IDisplayAdminUpdateCloseCommand
{
	private readonly ICustomLogger _customLogger;
	private readonly IRegionManager _regionManager;
	private readonly IContainerProvider _containerProvider;
	public DisplayAdminUpdateCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
	{
		_containerProvider  = containerProvider;
		_regionManager      = rvr;
		_customLogger       = _containerProvider.Resolve<ICustomLogger>();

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
            // The name check keeps a missing region from throwing, and the window is still closed
            // in that case.
            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                var region = _regionManager.Regions["CPRegionName"];
                if (region.Views.Any())
                {
                    // Only the first view is removed; any further views in the region stay.
                    region.Remove(region.Views.First());
                }
            }

            var childWindow = _containerProvider.Resolve<IShowChildWindow>();
            childWindow.CloseChildWindow(_containerProvider);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }
}
