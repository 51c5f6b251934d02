/*
 * Opens the copy-group popup for a tree item. It gives the edit-group view model an empty message,
 * the selected tree and that tree's name, and initializes a child window. It then replaces the
 * first view in "CPRegionName" with a resolved CopyGroupView and shows the window. Last, it sets
 * the app state flag that makes the copy and close commands reopen group management afterwards.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands;

public class CopyGroupViewCommand : ICopyGroupViewCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public CopyGroupViewCommand(IContainerProvider containerProvider, IRegionManager rm)
    {
        _containerProvider = containerProvider;
        _regionManager = rm;
        _customLogger = containerProvider.Resolve<ICustomLogger>();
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
            var selectedItem = (IUserTreeItem)param;
            // A null parameter does nothing; a parameter that is not an IUserTreeItem throws, and
            // the catch block logs it.
            if (selectedItem == null) return;
            _containerProvider.Resolve<IEditGroupViewModel>()
                .Msgs = "";
            _containerProvider.Resolve<IEditGroupViewModel>()
                .SelectedGroupTree = selectedItem;
            _containerProvider.Resolve<IEditGroupViewModel>()
                .SelectedGroupName = selectedItem.ItemName;

            var childWin = _containerProvider.Resolve<IShowChildWindow>();
            childWin.InitializeChildWindow(_containerProvider, 150, 400, true,
                WindowStyle.SingleBorderWindow, null, null);
            // Indexing the region directly throws if "CPRegionName" is not registered; the catch
            // block then logs the error and the flag below is not set.
            var rg = _regionManager.Regions["CPRegionName"];
            var enrollUserView = _containerProvider.Resolve<CopyGroupView>();

            if (rg.Views.Any()) rg.Remove(rg.Views.First());

            rg.Add(enrollUserView);

            childWin.PopupChildWindow(false);

            _containerProvider.Resolve<IAppState>().ReturnToManageUsersAfterSavingGroup = true;
        }
        catch (Exception ec)
        {
            _customLogger.LogException(ec);
        }
    }
}
