/*
 * Opens the RF channel test window. Execute publishes true on the CanPopUpConnectivtyChange event
 * and sets up a 300 by 350 child window. It then replaces any view in the "CPRegionName" region
 * with a resolved RemoteTestRfChannel view and shows the window. A failure while building the
 * window is logged, and an IRemoteAdminUpdateViewModel argument gets the
 * "CouldNotSaveSuccessfully" text. The window it opens holds the view whose Answer and Register
 * steps the two RF channel commands handle.
 */
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Remotes.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.Remotes.Commands
{
    public class RemoteTestRfChannelViewCommand : IRemoteTestRfChannelViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _unityContainer;

        /// <summary>
        /// Stores the container and region manager, then resolves the messages and logger. A
        /// failure is shown in a message box and is logged only if the logger was already resolved.
        /// </summary>
        public RemoteTestRfChannelViewCommand(IContainerProvider container, IRegionManager rvr)
        {
            try
            {
                _unityContainer = container;
                _regionManager = rvr;
                _msgCofig = _unityContainer.Resolve<IMessages>();
                _customLogger = _unityContainer.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger?.LogException(ex);
            }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object param)
        {
            return true;
        }

        public void Execute(object vm)
        {
            // The publish and the child-window resolution come before the try, so an exception
            // from either leaves Execute without being logged here.
            _unityContainer.Resolve<IEventAggregator>().GetEvent<CanPopUpConnectivtyChange>().Publish(true);
            IShowChildWindow _childWindow = _unityContainer.Resolve<IShowChildWindow>();

            try
            {
                _childWindow.InitializeChildWindow(_unityContainer, height: 300, width: 350, enableShell: true, windowStyle: WindowStyle.SingleBorderWindow);

                IRegion region = _regionManager.Regions["CPRegionName"];

                // Removing the first existing view keeps the region to the single view added below
                // when it held at most one before.
                if (region.Views.Any())
                    region.Remove(region.Views.First());

                var view = _unityContainer.Resolve<Remotes.View.RemoteTestRfChannel>();
                region.Add(view);

                _childWindow.PopupChildWindow();
            }
            catch (Exception exp)
            {
                // Only a view model implementing IRemoteAdminUpdateViewModel receives the failure
                // text; any other argument gets just the log entry.
                IRemoteAdminUpdateViewModel viewmodel = vm as IRemoteAdminUpdateViewModel;
                if (viewmodel != null) viewmodel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                _customLogger.LogExceptionMessage(exp);
            }
        }
    }
}
