/*
 * Ends a remote enrollment session and closes its popup. Execute disposes the enroll timer and
 * tells the serial object to stop enrolling only when the connection model reports connected. It
 * then calls CloseUI, which removes the first view from "CPRegionName" when that region exists and
 * holds a view, and closes the child window.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands;

public class CloseRestoreRemoteGroupViewCommand(
    IContainerProvider containerProvider,
    IRegionManager rvr)
    : ICloseRestoreRemoteGroupViewCommand
{
    /// <summary>
    /// Both dependencies are resolved once at construction, so the container must already be able
    /// to provide them when this command is created.
    /// </summary>
    private readonly IConnectionModel _basestationConnected = containerProvider.Resolve<IConnectionModel>();
    private readonly ISerialClass _quatetroSerial = containerProvider.Resolve<ISerialClass>();

    public bool CanExecute(object user)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object user)
    {
        containerProvider.Resolve<IEnrollTimer>().disposeTimer();
        if (_basestationConnected.IsConnected) _quatetroSerial.StopEnrolling();

        CloseUI();
    }

    private void CloseUI()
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
