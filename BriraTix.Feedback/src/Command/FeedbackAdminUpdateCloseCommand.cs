/*
 * Closes the feedback admin update popup. Execute removes the first view from the "CPRegionName"
 * region when that region exists and holds any view, then resolves IShowChildWindow and asks it to
 * close the child window. It keeps no state beyond the injected container and region manager.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace BriraTix.Feedback.Command;

/// <summary>
/// Feedback Admin Update Close Command 
/// </summary>
public class FeedbackAdminUpdateCloseCommand : IFeedbackAdminUpdateCloseCommand
{
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public FeedbackAdminUpdateCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
        // The child window is closed even when this region is absent or empty, and only its first
        // view is removed.
        if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
        {
            IRegion controlPanelRegion = _regionManager.Regions["CPRegionName"];
            if (controlPanelRegion.Views.Any())
            {
                controlPanelRegion.Remove(controlPanelRegion.Views.First());
            }
        }
        
            _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
    }
}
