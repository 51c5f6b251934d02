/*
 * Closes the remote popup. Execute removes the first view from the "CPRegionName" region when that
 * region exists, then asks the child-window service to close the window. Errors are logged rather
 * than rethrown.
 */
using System;
using System.Linq;
using Prism.Ioc;
using Prism.Regions;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
namespace BriraTix.Remotes.Commands
{
    public class RemoteAdminUpdateCloseCommand : IRemoteAdminUpdateCloseCommand
    {
        #region Fields

        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        #endregion
        /// <summary>
        /// The container is kept so the child-window service is resolved on each Execute rather
        /// than once here.
        /// </summary>
        public RemoteAdminUpdateCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rvr;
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

        public void Execute(object param)
        {
            try
            {
                // The existence check means a missing region is skipped instead of throwing, so
                // CloseChildWindow is still reached.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var objRemoteAddNewRegion = _regionManager.Regions["CPRegionName"];

                    if (objRemoteAddNewRegion.Views.Any())
                        objRemoteAddNewRegion.Remove(objRemoteAddNewRegion.Views.First());
                }

                // Resolved after the region is cleared, so the view is detached before its window
                // closes.
                var objChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                objChildWindow.CloseChildWindow(_containerProvider);


            }
            catch (Exception exception)
            {
                _customLogger.LogExceptionMessage(exception);
            }

        }
    }
}
