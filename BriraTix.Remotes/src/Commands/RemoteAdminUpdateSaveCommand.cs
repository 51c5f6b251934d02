/*
 * Saves the remote admin settings and closes the popup. Execute hands its parameter, expected to
 * be the view model, to RemoteAdminSaveData together with the resolved IQuatetroConfig, then
 * clears the "CPRegionName" region and closes the child window. If saving throws, the close steps
 * are skipped and the popup stays open. A localized error is then written into the view model's
 * Message.
 */
using System;
using System.Linq;
using Prism.Ioc;
using Prism.Regions;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.Model;

namespace BriraTix.Remotes.Commands
{
    public class RemoteAdminUpdateSaveCommand : IRemoteAdminUpdateSaveCommand
    {
        #region Fields

        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        #endregion

        public RemoteAdminUpdateSaveCommand(IContainerProvider containerProvider, IRegionManager rm)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rm;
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

        /// <summary>
        /// vm is passed unchanged to SaveData and, on failure, is tested for
        /// IRemoteAdminUpdateViewModel.
        /// </summary>
        public void Execute(object vm)
        {
            try
            {
                var quatetroConfig = _containerProvider.Resolve<IQuatetroConfig>();
                var objSaveRemoteAdmin = new RemoteAdminSaveData();
                objSaveRemoteAdmin.SaveData(vm, quatetroConfig, _containerProvider);

                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var remoteAddNewRegion = _regionManager.Regions["CPRegionName"];

                    if (remoteAddNewRegion.Views.Any())
                        remoteAddNewRegion.Remove(remoteAddNewRegion.Views.First());
                }
                var objChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                objChildWindow.CloseChildWindow(_containerProvider);
            }

            catch (Exception exception)
            {
                // Any other parameter type, including null, gets no message; the failure is only
                // logged.
                if (vm is IRemoteAdminUpdateViewModel viewModel)
                {
                    // Exact, case-sensitive match: the message "The port is closed." picks the key
                    // "BaseStationIsDisconnected", while any other text, such as a timeout
                    // message, picks "CouldNotSaveSuccessfully".
                    viewModel.Message = _msgCofig.getMessage(exception.Message == "The port is closed." ? "BaseStationIsDisconnected" : "CouldNotSaveSuccessfully");
                }
                _customLogger.LogExceptionMessage(exception);
            }
        }
    }
}
