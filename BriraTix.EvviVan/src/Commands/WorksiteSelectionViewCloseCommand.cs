/*
 * Closes the worksite selection screen: removes the first view from "CPRegionName" when that
 * region exists, then closes the child window through a container-resolved IShowChildWindow rather
 * than the injected one. Errors are logged and swallowed.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.EvviVan.Commands
{
  public class WorksiteSelectionViewCloseCommand : IWorksiteSelectionViewCloseCommand
  {
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;
    private readonly IShowChildWindow _objShowChildWindow;

    public WorksiteSelectionViewCloseCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IShowChildWindow objShowChildWindow, ITokenManager tokenManager)
    {
      _containerProvider = containerProvider;
      _regionManager = rvr;
      _customLogger = customLogger;
      _objShowChildWindow = objShowChildWindow;

    }
    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      try
      {
        // Without this check, a missing region would make the indexer throw, and the child window
        // would stay open because the close call comes after it.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];

          if (selfServiceSettingsRegion.Views.Any())
          {
            selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
          }
        }

        // Runs whether or not a view was removed.
        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);

      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }
    }
  }
}
