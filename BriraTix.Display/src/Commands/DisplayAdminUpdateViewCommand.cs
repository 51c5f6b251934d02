/*
 * Opens the display admin update screen in a child window. Execute initialises the child window
 * with fixed size, modality and border settings. It then replaces the current first view of the
 * CPRegionName region with a freshly resolved DisplayAdminUpdate view and pops the window up.
 */
using System;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Linq;
using BriraTix.Display.View;
using Prism.Regions;

namespace BriraTix.Display.Commands;

internal class DisplayAdminUpdateViewCommand : IDisplayAdminUpdateViewCommand
{
	private ICustomLogger _customLogger;
	private readonly IRegionManager _regionManager;
	private readonly IContainerProvider _containerProvider;


	public DisplayAdminUpdateViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
	{
		_containerProvider = containerProvider;
		_regionManager = rvr;
	}
    public bool CanExecute(object param)
    {
        return true;
    }
	public event EventHandler CanExecuteChanged;
	public void Execute(object vm)
    {
		// Resolved on every call and before the try, where the other commands resolve the logger
		// in their constructors.
		_customLogger = _containerProvider.Resolve<ICustomLogger>();
		try
        {
            const int width = 0;
            const int height = 0;

            const bool noModal = true;
            const WindowStyle windowStyle = WindowStyle.SingleBorderWindow;

            var childWindow = _containerProvider.Resolve<IShowChildWindow>();
            childWindow.InitializeChildWindow(_containerProvider, width, height, noModal, windowStyle, null, null);
            // The indexer is used without a name check, so a missing region throws and is logged
            // by the catch before any view is added or the window is popped up.
            var region = _regionManager.Regions["CPRegionName"];
            var view = _containerProvider.Resolve<DisplayAdminUpdate>();

            if (region.Views.Any())
            {
                region.Remove(region.Views.First());
            }

            region.Add(view);
            childWindow.PopupChildWindow(false);
        }
        catch (Exception ex)
        {
            _customLogger.LogExceptionMessage(ex);
        }
    }
}
