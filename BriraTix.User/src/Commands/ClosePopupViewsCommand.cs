/*
 * Closes the popup by removing the first view from the "CPRegionName" region, if that region
 * exists and holds any view, and then closing the child window through IShowChildWindow. If the
 * app state flag ReturnToManageUsersAfterSavingGroup is set, the flag is cleared and the
 * manage-group command runs, so a flow that started in group management goes back there. Any
 * exception goes to the custom logger and is not rethrown.
 */
using System;
using System.Linq;
using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands;

public class ClosePopupViewsCommand(IContainerProvider containerProvider, IRegionManager rvr) : IClosePopupViewsCommand
{
    private readonly ICustomLogger _customLogger = containerProvider.Resolve<ICustomLogger>();

    public bool CanExecute(object user)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object user)
    {
        try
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

            var appState = containerProvider.Resolve<IAppState>();
            if (!appState.ReturnToManageUsersAfterSavingGroup) return;
            // The flag is cleared before the command runs, so a later close does not reopen group
            // management a second time.
            appState.ReturnToManageUsersAfterSavingGroup = false;
            ((ICommand)containerProvider.Resolve<IManageGroupCommand>()).Execute(null);
        }
        catch (Exception ec)
        {
            _customLogger.LogException(ec);
        }
    }
}
