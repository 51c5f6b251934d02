/*
 * Cancels the proxy credential prompt. Execute closes the shared child window and clears
 * InvokingCommand and NextCommandToExecute on the "WS" SimpleSoap instance. This means a later
 * successful authentication will not replay the command that opened the prompt. Any exception is
 * only logged.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Interface;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

internal class ProxyAuthenticationCloseCommand : IWebserviceProxyAuthenticationCloseCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IContainerProvider _containerProvider;

    public ProxyAuthenticationCloseCommand(IContainerProvider containerProvider, IRegionManager rvr)
    {
        _containerProvider = containerProvider;
        _regionManager = rvr;
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
    }

    public bool CanExecute(object user)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object user)
    {
        try
        {
            var cpRegion = _regionManager.Regions["CPRegionName"];
            var proxyAuthenticationView = _containerProvider.Resolve<ProxyAuthenticationView>();
            if (cpRegion.Views.Any())
            {
                var userControl = cpRegion.Views.First();
            }

            var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
            showChildWindow.CloseChildWindow(_containerProvider);

            var ws = _containerProvider.Resolve<ISimpleSoap>("WS");
            // Clearing both slots drops the whole pending chain, which ProxyAuthenticateOkCommand
            // would otherwise run after the next accepted login.
            ws.InvokingCommand = null;
            ws.NextCommandToExecute = null;
        }
        catch (Exception ex)
        {
            // Failures are logged without a message box, so the window may remain open if closing
            // it throws.
            _customLogger.LogException(ex);
        }
    }
}
