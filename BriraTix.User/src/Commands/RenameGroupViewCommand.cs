/*
 * Opens a rename dialog for a user-group tree item, but refuses the reserved last group. Execute
 * prepares the edit-group view model from the container. It then puts the rename view into the
 * "CPRegionName" region of a child window, pops the window up and flags app state so that saving
 * returns to user management.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;
using BriraTix.User.View;
using System;
using System.Linq;
using System.Windows.Input;

namespace BriraTix.User.Commands
{
    public class RenameGroupViewCommand : IRenameGroupViewCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Holds the reserved-group warning text, which ReservedGroupRenamedInformation fills on
        /// first use.
        /// </summary>
        private string _reservedGroupRenamedInformation;

        public RenameGroupViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _msgFile = _containerProvider.Resolve<IMessages>();
        }

        /// <summary>
        /// Looks the message up once and reuses it, so the message file is read only the first time
        /// a reserved group is chosen.
        /// </summary>
        private string ReservedGroupRenamedInformation => _reservedGroupRenamedInformation ?? (_reservedGroupRenamedInformation = _msgFile.getMessage("ReservedGroupRenamedInformation"));
      
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // This is a direct cast, so a parameter of another type throws and is logged by
                // the catch below. A null parameter passes the cast and stops at the null check.
                IUserTreeItem selecteduserTreeItem = (IUserTreeItem)param;
                if (selecteduserTreeItem == null)
                    return;

                IEditGroupViewModel vm = _containerProvider.Resolve<IEditGroupViewModel>();

                vm.Msgs = "";
                vm.SelectedGroupTree = selecteduserTreeItem;

                // The comparison upper-cases the name, so "Last Group" or "last group" also lands
                // here. Only a warning is shown and no dialog opens.
                if (selecteduserTreeItem.ItemName.ToUpper() == "LAST GROUP") //Last Group
                {
                    _customLogger.LogMessageBox(ReservedGroupRenamedInformation, Category.Warning, Priority.Medium);
                }
                else
                {
                    vm.SelectedGroupName = selecteduserTreeItem.ItemName;
                    var childWindow = _containerProvider.Resolve<IShowChildWindow>();
                    childWindow.InitializeChildWindow(_containerProvider, 150, 400);
                    var editViewRegion = _regionManager.Regions["CPRegionName"];
                    var reanameGroupView = _containerProvider.Resolve<RenameGroupView>();
                    // The region holds one view at a time, so any view left from an earlier dialog
                    // is removed before the rename view is added.
                    if (editViewRegion.Views.Any())
                        editViewRegion.Remove(editViewRegion.Views.First());

                    editViewRegion.Add(reanameGroupView);
                    childWindow.PopupChildWindow();

                    var appState = _containerProvider.Resolve<IAppState>();
                    appState.ReturnToManageUsersAfterSavingGroup = true;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
