/*
 * Opens the popup for adding a remote. Execute resolves the child-window service and initializes
 * it. It then swaps a freshly resolved RemoteAddNewView into the "CPRegionName" region and only
 * then pops the window up. Any failure during these steps is logged and swallowed, so the caller
 * never sees it.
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
    public class RemoteAddNewCommand : IRemoteAddNewCommand
    {
        #region Fields

        private readonly ICustomLogger _customLogger;

        private readonly IRegionManager _regionManager; 
        private readonly IContainerProvider _containerProvider;

        #endregion

   
        public RemoteAddNewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rvr;
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message,"Error",MessageBoxButton.OK,MessageBoxImage.Error );
                _customLogger.LogException(ex);
            }
        }
        /// <summary>
        /// Always true, so the command is always enabled.
        /// </summary>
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
                objChildWindow.InitializeChildWindow(_containerProvider, 200, 420, true);               
                // The indexer is used without a ContainsRegionWithName check, so an unregistered
                // region throws here and ends in the catch before the window pops up.
                var objRemoteAddNewRegion = _regionManager.Regions["CPRegionName"];
                var delRatesView = _containerProvider.Resolve<RemoteAddNewView>();

                // Only the first view is removed, which keeps the region at one view as long as
                // each opener adds just one.
                if (objRemoteAddNewRegion.Views.Any())
                    objRemoteAddNewRegion.Remove(objRemoteAddNewRegion.Views.First());
                objRemoteAddNewRegion.Add(delRatesView);
                objChildWindow.PopupChildWindow(false);
            }

            catch (Exception exception)
            {
                _customLogger.LogExceptionMessage(exception);
            }
        }
    }
}
