/*
 * Closes the popup child window used for viewing a user. Execute reads the app state's play mode
 * and the base station connection state, and every path ends in CloseUi. CloseUi removes the first
 * view from "CPRegionName" when it is present and then closes the child window. Exceptions go to
 * the custom logger, including the one thrown when PlayMode is null and ToUpper is called on it.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands;

public class CloseViewUserCommand(IContainerProvider containerProvider, IRegionManager rvr) : ICloseViewUserCommand
{
    private readonly IConnectionModel _basestationConnected = containerProvider.Resolve<IConnectionModel>();
    private readonly ICustomLogger _customLogger = containerProvider.Resolve<ICustomLogger>();
    private readonly ISerialClass _quatetroSerial = containerProvider.Resolve<ISerialClass>();

    public bool CanExecute(object user)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object user)
    {
        try
        {
            var appState = containerProvider.Resolve<IAppState>();
            // PlayMode is upper-cased before the comparison, so "mouse" or "Mouse" also take this
            // branch.
            if (appState.PlayMode.ToUpper() == "MOUSE")
            {
                CloseUi();
                return;
            }

            if (!_basestationConnected.IsConnected)
                CloseUi();
            else
                CloseUi();
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    /// <summary>
    /// The region check lets this run when the popup region was never registered, and the child
    /// window is still closed in that case.
    /// </summary>
    private void CloseUi()
    {
        if (rvr.Regions.ContainsRegionWithName("CPRegionName"))
        {
            var region = rvr.Regions["CPRegionName"];
            if (region.Views.Any())
            {
                var view = region.Views.First();
                region.Remove(view);
            }
        }

        containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(containerProvider);
    }
}
