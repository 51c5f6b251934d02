/*
 * Opens the web service download panel once proxy and connectivity checks pass. If credentials are
 * incomplete, or a remote server is reachable but the proxy is not connected, the prompt is opened
 * instead. In that case this command is first stored as InvokingCommand on the shared "WS"
 * instance, so a successful login replays it. If courses are already downloading, a message box
 * offers to stop them and the panel is not opened. Otherwise the child window is prepared and the
 * download view replaces whatever is in "CPRegionName".
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

internal class WebserviceDownloadViewCommand : IWebserviceDownloadViewCommand
{
    private readonly ISimpleSoap _ws;
    private readonly ICustomLogger _customLogger;
    private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusVM;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public WebserviceDownloadViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        _containerProvider = containerProvider;
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
        _regionManager = rvr;
        // The "WS" instance is captured once at construction; the proxy fields read in Execute
        // come from this shared object.
        _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
        _lmsStatusVM = _containerProvider.Resolve<IWebserviceWeldaRexStatusViewModel>();
    }

    public bool CanExecute(object x)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object x)
    {
        try
        {
            // && binds tighter than ||, so the prompt opens when proxy and user are set but the
            // password is empty, or when the user is empty but a password is set; for example,
            // proxy "p", user "u" and password "" match the first case.
            if (!string.IsNullOrEmpty(_ws.Proxy) && !string.IsNullOrEmpty(_ws.ProxyUserID) &&
                string.IsNullOrEmpty(_ws.ProxyPassword) ||
                string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword))
            {
                // Storing this command lets ProxyAuthenticateOkCommand run it again after valid
                // credentials are entered.
                _ws.InvokingCommand = _containerProvider.Resolve<IWebserviceDownloadViewCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return;
            }

            // Refreshes isRemoteServer and isProxyConnected, which are read on the next line.
            _lmsStatusVM.CheckNetConnectivity();
            if (_lmsStatusVM.isRemoteServer && !_lmsStatusVM.isProxyConnected)
            {
                _ws.InvokingCommand = _containerProvider.Resolve<IWebserviceDownloadViewCommand>();
                _containerProvider.Resolve<IWebserviceProxyAuthenticationViewCommand>().Execute(null);
                return;
            }

            IDownloadCourses _downloadCoursesAndUsersCommand = _containerProvider.Resolve<IDownloadCourses>();
            IDownloadQueue _downloadQueue = _containerProvider.Resolve<IDownloadQueue>();

            var eventAggregator = _containerProvider.Resolve<IEventAggregator>();
            IMessages alchemyMessages = _containerProvider.Resolve<IMessages>();

            // While courses are downloading, the panel is never opened: Yes stops the queue and
            // then the downloads, No does nothing, and either way the user must run the command
            // again.
            if (_downloadCoursesAndUsersCommand.IsDownloadingCourses())
            {
                eventAggregator.GetEvent<MessageBoxEvent>().Publish(
                    new MessageBoxEventParameters()
                    {
                        WindowTitle = alchemyMessages.getMessage("DownloadsInProgress"),
                        MessageText = alchemyMessages.getMessage("StopCoursesOrTryAgain"),
                        ButtonDefs = new System.Collections.Generic.Dictionary<string, CustomMessageBoxResult>
                        {
                            {
                                alchemyMessages.getMessage("StopCourses"), CustomMessageBoxResult.Yes
                            },
                            {
                                alchemyMessages.getMessage("TryAgainLaterDownloads"), CustomMessageBoxResult.No
                            }
                        },
                        OnCompleteAction = (result) =>
                        {
                            if (result == CustomMessageBoxResult.Yes)
                            {
                                _downloadQueue.Stop();
                                _downloadCoursesAndUsersCommand.StopDownloads();
                            }
                        }
                    });
                return;
            }

            IShowChildWindow sync = _containerProvider.Resolve<IShowChildWindow>();
            IMessages msg = _containerProvider.Resolve<IMessages>();
            // Zero size arguments are passed through unchanged; SelectedCommand is then pointed at
            // the remote admin update command before the view is shown.
            sync.InitializeChildWindow(_containerProvider, 0, 0, true, WindowStyle.SingleBorderWindow, null, null);
            msg.SelectedCommand = _containerProvider.Resolve<IRemoteAdminUpdateViewCommand>();

            var cpRegion = _regionManager.Regions["CPRegionName"];
            var syncView = _containerProvider.Resolve<WebserviceDownloadView>();
            // The first existing view is removed so the download view is the only one in the
            // region when the window pops up.
            if (cpRegion.Views.Any())
            {
                cpRegion.Remove(cpRegion.Views.First());
            }

            cpRegion.Add(syncView);
            sync.PopupChildWindow(false);
        }
        catch (Exception ex)
        {
            // Exceptions are only logged, so a failed step leaves the window in whatever state it
            // reached.
            _customLogger.LogException(ex);
        }
    }
}
