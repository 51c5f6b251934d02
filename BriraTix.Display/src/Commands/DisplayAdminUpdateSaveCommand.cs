/*
 * Saves the display admin settings and then closes their child window. Execute hands its parameter
 * to a new DisplayAdminUpdateSaveData, removes the first view from the CPRegionName region if that
 * region exists, and closes the window through IShowChildWindow. The window closes only if the
 * save call returns without throwing.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Linq;
using BriraTix.Display.Model;
using BriraTix.Display.View;
using BriraTix.Display.ViewModel;
using Prism.Regions;

namespace BriraTix.Display.Commands;

internal class DisplayAdminUpdateSaveCommand : IDisplayAdminUpdateSaveCommand
{
	private readonly ICustomLogger _customLogger;
	private readonly IRegionManager _regionManager;
	private readonly IContainerProvider _containerProvider;
	private readonly IMessages _msgConfig;

	public DisplayAdminUpdateSaveCommand(IContainerProvider containerProvider, IRegionManager rvr)
	{
		_containerProvider  = containerProvider;
		_regionManager      = rvr;
		_msgConfig          = _containerProvider.Resolve<IMessages>();
		_customLogger       = _containerProvider.Resolve<ICustomLogger>();
	}
	public bool CanExecute(object param)
    {
        return true;
    }
	public event EventHandler CanExecuteChanged;
	public void Execute(object vm)
	{
		try
		{
			var displayAdminUpdateSaveModel = new DisplayAdminUpdateSaveData(_containerProvider);
			displayAdminUpdateSaveModel.SaveData(vm);
			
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
		catch (Exception ex)
		{
			// SaveData logs the failures that arise inside its own try. So this message is set
			// only for exceptions that escape SaveData or come from the later steps, and only when
			// the parameter is a DisplayAdminUpdateViewModel.
			_customLogger.LogException(ex);
			if (vm is DisplayAdminUpdateViewModel viewModel)
			{
				viewModel.Message = _msgConfig.getMessage("CouldNotSaveSuccessfully");
			}
		}
	}
}
