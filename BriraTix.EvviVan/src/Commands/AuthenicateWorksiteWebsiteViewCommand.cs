/*
 * Opens the worksite-website authentication screen in a fresh, topmost child window. Execute
 * closes any current child window, initializes a new one, marks the token manager as being in a
 * worksite login with no manager token, swaps the view in the "CPRegionName" region, and then pops
 * the window up. The region must already be registered, since the indexer throws otherwise; like
 * every other failure here, that exception is only logged.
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
  public class AuthenicateWorksiteWebsiteViewCommand : IAuthenicateWorksiteWebsiteViewCommand
  {

    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;
    private readonly IShowChildWindow _objShowChildWindow;

    private readonly ITokenManager _tokenManager;

    public AuthenicateWorksiteWebsiteViewCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IShowChildWindow objShowChildWindow, ITokenManager tokenManager)
    {
      _containerProvider = containerProvider;
      _regionManager = rvr;
      _customLogger = customLogger;
      _objShowChildWindow = objShowChildWindow;
      _tokenManager = tokenManager;
      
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

        _objShowChildWindow.CloseChildWindow(_containerProvider);
        _objShowChildWindow.InitializeChildWindow(_containerProvider, ChildWinWd, ChildWinHt, true, WindowStyle.SingleBorderWindow, null, null);
        _objShowChildWindow.SetTopmost(true);

        // The login state is reset before the view is resolved and added, so the token manager
        // already reports a worksite login with a null manager token by the time the view appears.
        _tokenManager.SetIsWorksiteLogin(true); 
        _tokenManager.SetWorksiteManagerToken(null); 

        IRegion region = _regionManager.Regions["CPRegionName"];
        AuthenicateWorksiteWebsiteView authenicateWorksiteWebsiteView = _containerProvider.Resolve<AuthenicateWorksiteWebsiteView>();

        if (region.Views.Any())
        {
          region.Remove(region.Views.First());
        }
        region.Add(authenicateWorksiteWebsiteView);

        _objShowChildWindow.PopupChildWindow(false);
      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }

    }
  }
}
