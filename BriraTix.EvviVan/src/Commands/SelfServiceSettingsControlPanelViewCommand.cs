/*
 * Leaves the self-service settings screen for the control panel: it removes the view shown in
 * "CPRegionName", if the region exists, and then runs the container's IViewControlPanelCommand
 * with a null parameter. It does not close the child window itself, and exceptions, including any
 * thrown by the control panel command, are logged and swallowed.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.EvviVan.Commands
{
  public class SelfServiceSettingsControlPanelViewCommand : ISelfServiceSettingsControlPanelViewCommand
  {

    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;

    public SelfServiceSettingsControlPanelViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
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
    public void Execute(object vm)
    {
      try
      {
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];

          if (selfServiceSettingsRegion.Views.Any())
          {
            selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
          }

        }

        // Move to the control panel page.
        IViewControlPanelCommand viewControlpPanelCommand = _containerProvider.Resolve<IViewControlPanelCommand>();
        // The control panel command runs even when the region was missing or empty.
        viewControlpPanelCommand.Execute(null);
      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }

    }
  }
}
