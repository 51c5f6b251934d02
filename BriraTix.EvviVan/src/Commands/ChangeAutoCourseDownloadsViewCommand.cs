/*
 * Opens the automatic course download settings, gated on the course-downloads role. With the role,
 * the current child window is closed, a new one is initialized, and the settings view replaces
 * whatever sits in "CPRegionName". Without the role, the authentication view is loaded into the
 * same region, and this very instance is stored as the messages object's SelectedCommand. Both
 * paths end by popping the child window up, and exceptions are only logged.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.EvviVan.Commands
{
  public class ChangeAutoCourseDownloadsViewCommand : IChangeAutoCourseDownloadsViewCommand
  {

    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;
    private readonly IQuatetroRoles _sisRoles;
    private readonly IShowChildWindow _objShowChildWindow;
    private readonly IViewAuthentication _objAuthentication;
    private readonly IMessages _msgConfig;

    public ChangeAutoCourseDownloadsViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IQuatetroRoles sisRoles, IShowChildWindow objShowChildWindow, IViewAuthentication objAuthentication, IMessages msgConfig)
    {
      _containerProvider = containerProvider;
      _regionManager = rvr;
      _customLogger = customLogger;
      _sisRoles = sisRoles;
      _objShowChildWindow = objShowChildWindow;
      _objAuthentication = objAuthentication;
      _msgConfig = msgConfig;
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
        if (_sisRoles.hasRole(RoleTypes.ROLE_COURSEDOWNLOADS))
        {
          int ChildWinWd = 0;
          int ChildWinHt = 0;

          // Only the role branch closes the existing child window before initializing a new one.
          _objShowChildWindow.CloseChildWindow(_containerProvider);
          _objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);

          IRegion courseDownloadSettingsRegion = _regionManager.Regions["CPRegionName"];
          CourseDownloadSettingsView courseDownloadSettingsView = _containerProvider.Resolve<CourseDownloadSettingsView>();

          if (courseDownloadSettingsRegion.Views.Any())
          {
            // Only the first view is removed; each opening path removes one view before adding
            // one, so the region keeps a single view while these commands manage it.
            courseDownloadSettingsRegion.Remove(courseDownloadSettingsRegion.Views.First());
          }
          courseDownloadSettingsRegion.Add(courseDownloadSettingsView);
        }
        else
        {
          int ChildWinWd = 0;
          int ChildWinHt = 0;
          _objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
          IRegion courseDownloadSettingsRegion = _regionManager.Regions["CPRegionName"];
          _objAuthentication.LoadAuthentication(courseDownloadSettingsRegion, _containerProvider, true);
          // Storing this instance, not one resolved from the container, ties the pending command
          // to the object that was actually invoked.
          _msgConfig.SelectedCommand = this;

        }
        _objShowChildWindow.PopupChildWindow(false);
      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }
    }

  }
}
