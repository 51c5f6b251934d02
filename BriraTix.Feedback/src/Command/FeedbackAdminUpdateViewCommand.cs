/*
 * Opens the feedback admin update popup. Execute prepares a child window through IShowChildWindow,
 * replaces the first view in the "CPRegionName" region with a newly resolved FeedbackAdminUpdate
 * view, then shows the window; any exception along the way is logged.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using BriraTix.Feedback.View;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace BriraTix.Feedback.Command;

public class FeedbackAdminUpdateViewCommand : IFeedbackAdminUpdateViewCommand
{
    private ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public FeedbackAdminUpdateViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        _containerProvider = containerProvider;
        _regionManager = rvr;
    }


    public bool CanExecute(object param)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object param)
    {
        // The logger is resolved on every call and before the try, so the catch block below has
        // it.
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
        var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
        try
        {
            showChildWindow.InitializeChildWindow(_containerProvider, 0, 0, true);
            // The region is looked up by indexer without a ContainsRegionWithName check, so a
            // missing region throws here and ends in the catch before the popup is shown.
            IRegion controlPanelRegion = _regionManager.Regions["CPRegionName"];
            FeedbackAdminUpdate feedbackAdminUpdateView = _containerProvider.Resolve<FeedbackAdminUpdate>();
            if (controlPanelRegion.Views.Any())
            {
                controlPanelRegion.Remove(controlPanelRegion.Views.First());
            }

            controlPanelRegion.Add(feedbackAdminUpdateView);
            showChildWindow.PopupChildWindow();
        }
        catch (Exception exception)
        {
            _customLogger.LogException(exception);
        }
    }
}
