/*
 * Opens a popup holding the remove-remote view for the remote currently selected in the shared
 * IRemotesModel. Execute does nothing unless CurrentRemote is set. Otherwise it builds a 220 by
 * 420 child window, replaces the view in the "CPRegionName" region with a RemoteRemoveView and
 * pops the window up. Errors during Execute are only logged and are not shown to the user.
 */
using Prism.Regions;
using System;
using System.Linq;
using Prism.Ioc;
using BriraTix.Core.Interface;
using BriraTix.Remotes.View;
using System.Windows;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Remotes.Commands
{
    public class RemoteRemoveCommand : IRemoteRemoveCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;


        /// <summary>
        /// Keeps the container and region manager and resolves the logger. A resolution failure is
        /// shown in a message box and is logged only if the logger already exists.
        /// </summary>
        public RemoteRemoveCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            try
            {
                _containerProvider = containerProvider;
                _regionManager = rvr;
                _customLogger = _containerProvider.Resolve<ICustomLogger>();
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

        public void Execute(object param)
        {
            try
            {
                IRemotesModel _remotemodel = _containerProvider.Resolve<IRemotesModel>();

                // With no current remote the command returns silently: no window opens and no
                // message is shown.
                if (_remotemodel.CurrentRemote != null)
                {
                    IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                    childWindow.InitializeChildWindow(_containerProvider, height: 220, width: 420, enableShell: true, windowStyle: WindowStyle.SingleBorderWindow);
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    RemoteRemoveView childWindowView = _containerProvider.Resolve<RemoteRemoveView>();
                    // The region is cleared before the add so the child window shows the remove
                    // view rather than also holding a view left from an earlier popup.
                    if (region.Views.Any())
                        region.Remove(region.Views.First());
                    region.Add(childWindowView);
                    childWindow.PopupChildWindow();
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
