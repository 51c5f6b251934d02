/*
 * Opens the worksite selection screen in a fresh, topmost child window: it closes any current
 * child window, initializes a new one, marks it topmost, swaps WorksiteSelectionView into
 * "CPRegionName" and then pops the window up. Exceptions are logged; a missing region makes the
 * indexer throw before the popup call is reached.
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
  public class WorksiteSelectionViewCommand : IWorksiteSelectionViewCommand
  {

    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;
    private readonly IShowChildWindow _objShowChildWindow;

    public WorksiteSelectionViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IShowChildWindow objShowChildWindow, ITokenManager tokenManager)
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
        int ChildWinWd = 0;
        int ChildWinHt = 0;

        // This is the same close, initialize and topmost sequence as the worksite-website
        // authentication command, without touching the token manager.
        _objShowChildWindow.CloseChildWindow(_containerProvider);
        _objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
        _objShowChildWindow.SetTopmost(true);

        IRegion selfServiceSettingsRegion = _regionManager.Regions["CPRegionName"];
        WorksiteSelectionView worksiteSelectionView = _containerProvider.Resolve<WorksiteSelectionView>();

        if (selfServiceSettingsRegion.Views.Any())
        {
          selfServiceSettingsRegion.Remove(selfServiceSettingsRegion.Views.First());
        }
        selfServiceSettingsRegion.Add(worksiteSelectionView);

        // Popping up last means the window appears with the new view already in the region.
        _objShowChildWindow.PopupChildWindow(false);
      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }
      
    }
  }
}
