/*
 * Opens the presentation options admin screen in a child window, gated by role. Execute
 * initialises the child window with the same settings in both branches. A caller holding the
 * Passive role gets the DisplayPresentationOptionsAdminUpdate view placed directly into the
 * CPRegionName region, while any other caller gets an authentication view loaded into that region
 * instead. In both cases the window is popped up at the end, and any exception is logged.
 */
using System;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Linq;
using BriraTix.Display.View;
using Prism.Regions;

namespace BriraTix.Display.Commands;

public class DisplayPresentationOptionsAdminViewCommand : IDisplayPresentationOptionsAdminViewCommand
{
	private readonly ICustomLogger _customLogger;
	private readonly IRegionManager _regionManager;
	private readonly IContainerProvider _containerProvider;

	public DisplayPresentationOptionsAdminViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
            var childWindow = _containerProvider.Resolve<IShowChildWindow>();
            var remoteAndPassiveRoles = _containerProvider.Resolve<IQuatetroRoles>();

            // The role check runs on the object resolved as IQuatetroRoles, and only the Passive
            // role skips authentication.
            if (remoteAndPassiveRoles.hasRole(RoleTypes.Passive))
            {
                const int width = 0;
                const int height = 0;
                const bool noModal = true;
                const WindowStyle windowStyle = WindowStyle.SingleBorderWindow;

                childWindow.InitializeChildWindow(_containerProvider, width, height, noModal, windowStyle, null, null);
                var view = _containerProvider.Resolve<DisplayPresentationOptionsAdminUpdate>();
                var region = _regionManager.Regions["CPRegionName"];

                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }

                region.Add(view);
            }
            else
            {
                const int width = 0;
                const int height = 0;
                const bool noModal = true;
                const WindowStyle windowStyle = WindowStyle.SingleBorderWindow;

                childWindow.InitializeChildWindow(_containerProvider, width, height, noModal, windowStyle, null, null);
                var msgModel = _containerProvider.Resolve<IMessages>();
                // A newly resolved instance of this command's own interface is stored as the
                // messages object's SelectedCommand before the authentication view is loaded.
                msgModel.SelectedCommand = _containerProvider.Resolve<IDisplayPresentationOptionsAdminViewCommand>();

                var authView = _containerProvider.Resolve<IViewAuthentication>();
                var region = _regionManager.Regions["CPRegionName"];
                // Unlike the Passive branch, this branch does not remove any view itself; the
                // region is passed to LoadAuthentication as it is, along with the container and
                // true.
                authView.LoadAuthentication(region, _containerProvider, true);
            }

            childWindow.PopupChildWindow(false);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }
}
