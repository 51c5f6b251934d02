/*
 * Opens the self-service settings screen, gated on the course-downloads role, after first clearing
 * the messages object's Advanced marker. With the role, the settings view replaces the content of
 * "CPRegionName", and the app state is flagged to return to self-service settings after a
 * facilitator is selected. Without it, the authentication view is loaded and a container-resolved
 * ISelfServiceSettingsViewCommand is stored as SelectedCommand. Both paths end by popping up the
 * child window.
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
  public class SelfServiceSettingsViewCommand : ISelfServiceSettingsViewCommand
  {
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;

    private IMessages _msgFile;

    public SelfServiceSettingsViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
      _containerProvider = containerProvider;
      _regionManager = rvr;
      // The messages object and logger are resolved here rather than injected, so the logger used
      // by the catch block comes from the container at construction.
      _msgFile = _containerProvider.Resolve<IMessages>();
      _customLogger = _containerProvider.Resolve<ICustomLogger>();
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
        IQuatetroRoles sisRoles = _containerProvider.Resolve<IQuatetroRoles>();
        IShowChildWindow objShowChildWindow = _containerProvider.Resolve<IShowChildWindow>();

        // Clearing Advanced on every run resets whatever marker an earlier flow stored on this
        // messages object.
        _msgFile.Advanced = "";

        if (sisRoles.hasRole(RoleTypes.ROLE_COURSEDOWNLOADS))
        {
          int ChildWinWd = 0;
          int ChildWinHt = 0;
          objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];
          SelfServiceSettingsView selfServiceSettingsView = _containerProvider.Resolve<SelfServiceSettingsView>();

          if (selfServiceSettingsRegion.Views.Any())
          {
            selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
          }
          selfServiceSettingsRegion.Add(selfServiceSettingsView);
          
            IAppState? objAppState= _containerProvider.Resolve<IAppState>();
          // The flag is set after the view is added, so it is already true while the settings view
          // is open.
          objAppState.ReturnToSelfServiceSettingsAfterSelectFacilitator = true;
          
        }
        else
        {

          int ChildWinWd = 0;
          int ChildWinHt = 0;
          IViewAuthentication objAuthentication = _containerProvider.Resolve<IViewAuthentication>();
          objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];
          objAuthentication.LoadAuthentication(selfServiceSettingsRegion, _containerProvider, true);
          _msgFile = _containerProvider.Resolve<IMessages>();
          _msgFile.SelectedCommand = _containerProvider.Resolve<ISelfServiceSettingsViewCommand>();
        }
        objShowChildWindow.PopupChildWindow(false);

      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }

    }
  }
}
