/*
 * Opens the EvviVan settings screen behind a password role. Without ROLE_PASSWORD, it shows the
 * authentication view in a smaller child window, sets the messages object's Advanced marker to the
 * "ChangeSetting" message and records a container-resolved IEvviVanUpdateViewCommand as
 * SelectedCommand. With the role, it shows EvviVanView, expands the advanced settings if that
 * marker is set, then clears the marker and removes the role, so the next run asks for
 * authentication again. Both paths pop up the child window; exceptions are logged.
 */
using BriraTix.EvviVan.View;
using BriraTix.EvviVan.ViewModel;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.EvviVan.Commands
{
  public class EvviVanUpdateViewCommand : IEvviVanUpdateViewCommand
  {
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;
    private IMessages? MsgFile;

    public EvviVanUpdateViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger)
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
        var sisRoles = _containerProvider.Resolve<IQuatetroRoles>();
        var objShowChildWindow = _containerProvider.Resolve<IShowChildWindow>();

        if (sisRoles.hasRole(RoleTypes.ROLE_PASSWORD))
        {
          MsgFile = _containerProvider.Resolve<IMessages>();

          // The settings view gets width 430 and height 450, against 200 by 360 for the
          // authentication view in the other branch.
          int ChildWinHt = 450;
          int ChildWinWd = 430;
          objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);

          IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];
          EvviVanView evviVanView = _containerProvider.Resolve<EvviVanView>();
          // The DataContext is captured before the view is added to the region and is cast to
          // EvviVanViewModel afterwards; any other type makes the cast yield null and skips the
          // expansion.
          var vm = evviVanView.DataContext;

          if (selfServiceSettingsRegion.Views.Any())
          {
            selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
          }
          selfServiceSettingsRegion.Add(evviVanView);

          var evvivanView= vm as EvviVanViewModel;
          // The marker matches the value the no-role branch assigns, which is how a run that went
          // through authentication opens with the advanced section shown.
          if (MsgFile.Advanced == MsgFile.getMessage("ChangeSetting") && evvivanView != null)
          {
            evvivanView.IsChangeAlchemySettingVisible = Visibility.Visible;
            evvivanView.EvviVanBtnChangeSettings = MsgFile.getMessage("HideAdvancedEllipsis");
            evvivanView.IsChangeAlchemySettingVisible = Visibility.Visible;
            evvivanView.ChangeAlchemySettingControlsHeight = GridLength.Auto;
          }

          MsgFile.Advanced = "";
          sisRoles.Remove(RoleTypes.ROLE_PASSWORD);
        }
        else
        {
          int ChildWinHt = 360;
          int ChildWinWd = 200;
          MsgFile = _containerProvider.Resolve<IMessages>();
          IViewAuthentication objAuthentication = _containerProvider.Resolve<IViewAuthentication>();
          objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
          IRegion evvivanRegion = _regionManager.Regions["CPRegionName"];
          MsgFile.Advanced = MsgFile.getMessage("ChangeSetting");
          MsgFile.SelectedCommand = _containerProvider.Resolve<IEvviVanUpdateViewCommand>();
          objAuthentication.LoadAuthentication(evvivanRegion, _containerProvider, true);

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
