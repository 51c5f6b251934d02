/*
 * Opens the save-group dialog in a child window, but only when at least one user is enrolled. It
 * fills in the dialog's name with the current group name from the user view model. It then
 * replaces whatever view is in the child window's region with SaveGroupView; exceptions are logged
 * and swallowed.
 */
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BriraTix.User.Commands
{
    public class SaveGroupViewCommand : ISaveGroupViewCommand
    {
        private readonly ICustomLogger _customLogger;

        private readonly IMessages _msgFile;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private string _savingGroupInformation;
        /// <summary>
        /// The message text is fetched once, on first use, and then reused for later executions.
        /// </summary>
        private string SavingGroupInformation => _savingGroupInformation ?? (_savingGroupInformation = _msgFile.getMessage("SavingGroupInformation"));

        public SaveGroupViewCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _msgFile = containerProvider.Resolve<IMessages>();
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
                IUserViewModel userVM = _containerProvider.Resolve<IUserViewModel>();
                ObservableCollection<IDbUser> usersInGroupList = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
                // With no enrolled users it shows a warning and opens no dialog.
                if (usersInGroupList.Count == 0)
                {
                    WPFMessageBox.Show(SavingGroupInformation, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                ISaveGroupViewModel vm = _containerProvider.Resolve<ISaveGroupViewModel>();
                // The dialog starts with the group name currently selected in the user view model.
                vm.SaveGroupName = userVM.GroupName;
                IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                childWindow.InitializeChildWindow(_containerProvider, 150, 440, true, WindowStyle.SingleBorderWindow);
                IRegion region = this._regionManager.Regions["CPRegionName"];
                SaveGroupView view = _containerProvider.Resolve<SaveGroupView>();
                // Only the first existing view is removed before SaveGroupView is added.
                if (region.Views.Any())
                {
                    region.Remove(region.Views.First());
                }
                region.Add(view);
                childWindow.PopupChildWindow(false);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
