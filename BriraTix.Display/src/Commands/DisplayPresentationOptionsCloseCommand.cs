/*
 * Closes the presentation options child window. It removes the first view from the CPRegionName
 * region when that region exists, then closes the window through IShowChildWindow.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Linq;
using Prism.Regions;

namespace BriraTix.Display.Commands;

internal class DisplayPresentationOptionsCloseCommand : IDisplayPresentationOptionsCloseCommand
{
	private readonly IRegionManager _regionManager;
	private readonly IContainerProvider _containerProvider;

	public DisplayPresentationOptionsCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
	{
		_containerProvider = containerProvider;
		_regionManager = rvr;
	}
	public bool CanExecute(object param)
	{
		return true;
	}
	public event EventHandler CanExecuteChanged;
	/// <summary>
	/// There is no try block here, so an exception from the region step or the window close goes
	/// back to whoever runs the command.
	/// </summary>
	public void Execute(object param)
	{
		if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
		{
			var region = _regionManager.Regions["CPRegionName"];
			if (region.Views.Any())
			{
				region.Remove(region.Views.First());
			}
		}

		var childWindow = _containerProvider.Resolve<IShowChildWindow>();
		childWindow.CloseChildWindow(_containerProvider);
	}
}
