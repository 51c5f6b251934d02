/*
 * Opens the save-group dialog from the manage-users screen, or warns when no user has been
 * enrolled yet. When users are present, it prefills the dialog's name with the current manage
 * group name, sets up a 150 by 440 child window and places ManageSaveGroupView in the
 * "CPRegionName" region. It then pops the window up and flags the app state to return to manage
 * users after saving. Exceptions are only logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    public class ManageSaveGroupViewCommand : IManageSaveGroupViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public ManageSaveGroupViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _msgFile = _containerProvider.Resolve<IMessages>();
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
                var manageUsersEnrolledList = _containerProvider.Resolve <ObservableCollection<IDbUser>>("ManageUsersEnrolledList");
                // An empty enrolled list shows a localized warning, and no dialog is opened.
                if (manageUsersEnrolledList.Count == 0)
                {
                    WPFMessageBox.Show(_msgFile.getMessage("UserAddUsrbeforeSavingtext"), "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    var viewModel = _containerProvider.Resolve<IManageSaveGroupViewModel>();
                    var userViewModel = _containerProvider.Resolve<IManageUserViewModel>();
                    // Copying the current name gives the dialog a default, such as "UNTITLED" or a
                    // checked group's name.
                    viewModel.ManageSaveGroupName = userViewModel.ManageGroupName;

                    var swcvm = _containerProvider.Resolve<IShowChildWindow>();
                    swcvm.InitializeChildWindow(_containerProvider, 150, 440, true, WindowStyle.SingleBorderWindow, null, null);
                    
                    var region = _regionManager.Regions["CPRegionName"];
                    var manageSaveGroupView = _containerProvider.Resolve<ManageSaveGroupView>();
                    // Only the first existing view is removed, so ManageSaveGroupView replaces the
                    // region's previous content.
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(manageSaveGroupView);

                    swcvm.PopupChildWindow();
                    // The flag is set only on this branch, and only after PopupChildWindow
                    // returns.
                    _containerProvider.Resolve<IAppState>().ReturnToManageUsersAfterSavingGroup = true;
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
