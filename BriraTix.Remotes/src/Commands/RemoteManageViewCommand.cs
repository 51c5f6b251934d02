/*
 * Opens the remotes management screen inside a popup child window. Execute first publishes true on
 * the CanPopUpConnectivtyChange event. It then sets up a 400 by 400 child window, replaces
 * whatever view sits in the "CPRegionName" region with a resolved RemotesManageView, and shows the
 * window. Every service comes from the container passed to the constructor. If building the window
 * fails, the error is logged and, when the argument is an IRemoteAdminUpdateViewModel, a failure
 * text is shown through its Message.
 */
using System;
using System.Linq;
using Prism.Ioc;
using BriraTix.Core.Interface;
using BriraTix.Remotes.View;
using Prism.Regions;
using Prism.Events;
using BriraTix.Core.Events;
using System.Windows;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Remotes.Commands
{
    public class RemoteManageViewCommand : IRemoteManageViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IMessages _msgCofig;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;


        /// <summary>
        /// Stores the container and region manager, then resolves the message and logger services.
        /// If a resolution throws, a message box shows the error, and it is logged only if the
        /// logger had already been resolved.
        /// </summary>
        public RemoteManageViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rvr;
                _msgCofig = _containerProvider.Resolve<IMessages>();
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _customLogger?.LogException(ex);
            }
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns true unconditionally, so the command is always enabled; CanExecuteChanged is
        /// never raised here.
        /// </summary>
        public bool CanExecute(object param)
        {
            return true;
        }

        public void Execute(object vm)
        {
            _containerProvider.Resolve<IEventAggregator>();
            _containerProvider.Resolve<IEventAggregator>().GetEvent<CanPopUpConnectivtyChange>().Publish(true);

            IShowChildWindow _childWindow = _containerProvider.Resolve<IShowChildWindow>();
            try
            {
                _childWindow.InitializeChildWindow(_containerProvider, height: 400, width: 400, enableShell: true, windowStyle: WindowStyle.SingleBorderWindow);
                IRegion region = _regionManager.Regions["CPRegionName"];

                // Only the first view is removed before the new one is added, so the region ends
                // up holding just this view when it previously held at most one.
                if (region.Views.Any())
                    region.Remove(region.Views.First());

                RemotesManageView view = _containerProvider.Resolve<RemotesManageView>();
                region.Add(view);

                _childWindow.PopupChildWindow();
            }
            catch (Exception exp)
            {
                // The command parameter is used only here, to show the "CouldNotSaveSuccessfully"
                // text on a view model that supports it; other arguments get only the log entry.
                IRemoteAdminUpdateViewModel viewmodel = vm as IRemoteAdminUpdateViewModel;
                if (viewmodel != null) viewmodel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
                _customLogger.LogExceptionMessage(exp);
            }
        }
    }
}
