/*
 * Closes the current child window and shows the worksite selection result view, telling its view
 * model whether the login succeeded. Only a boxed bool parameter counts; anything else, including
 * null, is treated as a failure. Exceptions are logged.
 */
using BriraTix.EvviVan.View;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using System;

namespace BriraTix.EvviVan.Commands
{
  public class WorksiteSelectionResultCommand : IWorksiteSelectionResultCommand
  {

    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;

    private readonly IContainerProvider _containerProvider;
    private readonly IShowChildWindow _objShowChildWindow;

    public WorksiteSelectionResultCommand(IContainerProvider containerProvider, IRegionManager rvr, ICustomLogger customLogger, IShowChildWindow objShowChildWindow, ITokenManager tokenManager)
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
        _objShowChildWindow.CloseChildWindow(_containerProvider);

        var WorksiteSelectionResultView = _containerProvider.Resolve<WorksiteSelectionResultView>();
        // The DataContext must implement IWorksiteSelectionResultViewModel; otherwise the cast
        // throws and the catch logs it.
        var viewModel = (IWorksiteSelectionResultViewModel)WorksiteSelectionResultView.DataContext;

        bool isSuccessfulLogin = false;
        // Example: true gives success, while the string "true" or null leaves isSuccessfulLogin
        // false.
        if (parameter != null && parameter is bool)
        {
          isSuccessfulLogin = (bool)parameter;
        }
        viewModel.SetIsSuccess(isSuccessfulLogin);
        
        // The result is set on the view model before the view is shown.
        WorksiteSelectionResultView.Show();
      }
      catch (Exception ex)
      {
        _customLogger.LogException(ex);
      }

    }
  }
}
