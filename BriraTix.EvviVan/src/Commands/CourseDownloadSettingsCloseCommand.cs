/*
 * Closes the course download settings screen by emptying the "CPRegionName" region, when it
 * exists, and then closing the child window through a container-resolved IShowChildWindow.
 * Failures are logged and not rethrown.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;

namespace BriraTix.EvviVan.Commands
{
  public class CourseDownloadSettingsCloseCommand : ICourseDownloadSettingsCloseCommand
  {
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public CourseDownloadSettingsCloseCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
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
        // The existence check keeps a close request from throwing when the region was never
        // registered.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
          IRegion courseDownloadSettingsRegion = _regionManager.Regions["CPRegionName"];
          CourseDownloadSettingsView changeAutoCourseDownloadsView = _containerProvider.Resolve<CourseDownloadSettingsView>();

          if (courseDownloadSettingsRegion.Views.Any())
          {
            // Removes just the first view; an empty region is left as it is.
            courseDownloadSettingsRegion.Remove(courseDownloadSettingsRegion.Views.First());
          }
        }
        // The window is closed whether or not the region existed or held a view.
        _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);

      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }
    }

  }
}
