/*
 * Tears down the worksite-website authentication screen: it empties the shared "CPRegionName"
 * region, if that region exists, and then closes the child window. Any exception is logged and
 * swallowed, so the caller never sees a failure.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.EvviVan.Commands
{
  public class AuthenicateWorksiteWebsiteViewCloseCommand : IAuthenicateWorksiteWebsiteViewCloseCommand
  {
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;
    private readonly IShowChildWindow _objShowChildWindow;

    public AuthenicateWorksiteWebsiteViewCloseCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IShowChildWindow objShowChildWindow, ITokenManager tokenManager)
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
        // Checking for the region first lets this command run even when the region was never
        // registered; the indexer alone would throw for a missing name.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];
          
          if (selfServiceSettingsRegion.Views.Any())
          {
            selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
          }
        }
       
        // The close comes after the view is removed, so the region is already empty when the
        // window goes away.
        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);

      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }
    }
  }
}
