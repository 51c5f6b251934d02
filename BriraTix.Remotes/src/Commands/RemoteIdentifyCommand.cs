/*
 * Opens the remote identify popup. Execute initializes the child window, puts a freshly resolved
 * RemoteIdentifyView into the "CPRegionName" region in place of its first view, and pops the
 * window up. Failures inside Execute are logged and swallowed.
 */
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.View;

namespace BriraTix.Remotes.Commands
{
    public class RemoteIdentifyCommand : IRemoteIdentifyCommand
    {
        #region Fields

        private readonly ICustomLogger _customLogger;

        private readonly IRegionManager _regionManager; 
        private readonly IContainerProvider _containerProvider;

        #endregion
        public RemoteIdentifyCommand(IContainerProvider containerProvider, IRegionManager rvr)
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
                var objChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                // The window is initialized first and popped up last, with the region content
                // swapped in between.
                objChildWindow.InitializeChildWindow(_containerProvider, 420, 400, true);               
                // An unregistered region makes this indexer throw, which skips both the swap and
                // the popup.
                var objRemoteIdentifyRegion = _regionManager.Regions["CPRegionName"];
                var delRatesView = _containerProvider.Resolve<RemoteIdentifyView>();

                // If the region is empty nothing is removed; otherwise only its first view goes.
                if (objRemoteIdentifyRegion.Views.Any())
                    objRemoteIdentifyRegion.Remove(objRemoteIdentifyRegion.Views.First());
                objRemoteIdentifyRegion.Add(delRatesView);
                objChildWindow.PopupChildWindow(false);
            }

            catch (Exception exception)
            {
                _customLogger.LogExceptionMessage(exception);
            }
        }
    }
}
