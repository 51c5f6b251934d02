/*
 * Opens the proxy credential prompt. It sets up the shared child window, then puts
 * ProxyAuthenticationView as the only view in the "CPRegionName" region. After that, it shows the
 * window. The order matters: the window is initialized before its region content is replaced, and
 * popped up only after the view is in place.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

public class ProxyAuthenticationViewCommand : IWebserviceProxyAuthenticationViewCommand
{
    private readonly IMessages _msgFile;
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;
    private ISimpleSoap _ws;
    private string _webserviceProxyNotSetError;

    public ProxyAuthenticationViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        this._containerProvider = containerProvider;
        this._regionManager = rvr;
        _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
        this._customLogger = _containerProvider.Resolve<ICustomLogger>();
        this._msgFile = _containerProvider.Resolve<IMessages>();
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
            var contentPartControlPanelWindow = _containerProvider.Resolve<IShowChildWindow>();
            // The size arguments 230 and 360 and the window style are passed through to the child
            // window unchanged.
            contentPartControlPanelWindow.InitializeChildWindow(_containerProvider, 230, 360,
                true, WindowStyle.SingleBorderWindow, null, null);
            {
                var cpRegion = _regionManager.Regions["CPRegionName"];
                var proxyAuthenticationView = _containerProvider.Resolve<ProxyAuthenticationView>();
                if (cpRegion.Views.Any())
                {
                    // Removing the current first view before adding keeps a single view in the
                    // region, so the prompt does not stack on top of a previous panel.
                    cpRegion.Remove(cpRegion.Views.First());
                }

                cpRegion.Add(proxyAuthenticationView);
            }
            // Any exception in the steps above is caught below and only logged, so the prompt may
            // simply not appear.
            contentPartControlPanelWindow.PopupChildWindow(false);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }
}
