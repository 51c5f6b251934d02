/*
 * Saves the remote admin settings and then moves to the control panel. Execute passes its
 * parameter to RemoteAdminSaveData with the resolved IQuatetroConfig and, on success, runs the
 * resolved IViewControlPanelCommand with a null argument. No region or child window is touched
 * here. On failure the view model gets the generic save-failed message and the exception is
 * logged.
 */
using Prism.Ioc;
using System;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;

namespace BriraTix.Remotes.Commands
{
    public class RemoteAdminUpdateViewControlPanelCommand : IRemoteAdminUpdateViewControlPanelCommand
    {
        #region Fields

        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IContainerProvider _containerProvider;

        #endregion
        public RemoteAdminUpdateViewControlPanelCommand(IContainerProvider containerProvider)
        {
            try
            {
                _containerProvider = containerProvider;
                _msgCofig = _containerProvider.Resolve<IMessages>();
                _customLogger = _containerProvider.Resolve<ICustomLogger>();

            }

            catch (Exception exception)
            {
                WPFMessageBox.Show(exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger.LogException(exception);
            }
        }

 
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object vm)
        {
            // Resolved outside the try, so a resolution failure goes to the caller instead of
            // being logged.
            var quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
            try
            { 
                var objSaveRemoteAdmin = new RemoteAdminSaveData();
                objSaveRemoteAdmin.SaveData(vm, quatetroConfig, _containerProvider);

                var objContropPanelNavigationCommand = _containerProvider.Resolve<IViewControlPanelCommand>();
                // Reached only when SaveData returned without throwing.
                objContropPanelNavigationCommand.Execute(null);
                
            }
            catch (Exception exception)
            {
                if (vm is IRemoteAdminUpdateViewModel viewModel)
                {
                    // Unlike the save-and-close command, there is no separate port-closed message
                    // here.
                    viewModel.Message =  _msgCofig.getMessage("CouldNotSaveSuccessfully");;
                }

                _customLogger.LogExceptionMessage(exception);
            }
        }
    }
}
