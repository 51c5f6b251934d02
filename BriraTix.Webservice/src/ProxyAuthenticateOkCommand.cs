/*
 * Checks the user's proxy credentials by sending one web request to the configured web service
 * address through the configured proxy. If the request succeeds, the credentials are copied onto
 * the shared "WS" SimpleSoap instance and the child window is closed. The command waiting on that
 * instance (InvokingCommand) is then replayed, followed by NextCommandToExecute if one is set. Any
 * failure ends in a logged message box instead. Execute reads the protocol, URL, proxy and port
 * from configuration on every call, so configuration changes apply on the next click.
 */
using System;
using System.Net;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.Webservice.Model;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice;

public class ProxyAuthenticateOkCommand : ObservableObject, IWebserviceProxyAuthenticationOkCommand
{
    public string Protocol => "https";
    public string Proxy { get; set; }
    public string ProxyPort { get; set; }
    public string ProxyPassword { get; set; }

    private readonly IMessages _msgFile;
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;
    private IRegionManager _regionManager;
    private IWebserviceProxyAuthenticationViewModel _viewModel;

    /// <summary>
    /// Filled on first read of WebserviceInvalidCredentialsText, so the message lookup runs at most
    /// once per instance.
    /// </summary>
    private string _webserviceInvalidCredentialsText;

    private string WebserviceInvalidCredentialsText
    {
        get => _webserviceInvalidCredentialsText ??= _msgFile.getMessage("InvalidCredentials");
    }

    private string _webserviceProxyNotSetError;

    private string WebserviceProxyNotSetError
    {
        get => _webserviceProxyNotSetError ??= _msgFile.getMessage("ProxyNotSet");
    }

    /// <summary>
    /// Both are overwritten from configuration at the start of every Execute call.
    /// </summary>
    private string _strWebProtocol = String.Empty;
    private string _strWebServiceUrl = String.Empty;

    public ProxyAuthenticateOkCommand(IContainerProvider containerProvider,
        IWebserviceProxyAuthenticationViewModel vm, IRegionManager rm)
    {
        _containerProvider = containerProvider;
        _viewModel = vm;
        _regionManager = rm;
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
        _msgFile = _containerProvider.Resolve<IMessages>();
    }

    #region ICommand members

    public bool CanExecute(object user)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object user)
    {
        // The command parameter is expected to be the view model holding the entered user ID and
        // password; any other argument gives null, and execution falls through to the
        // invalid-credentials message.
        var proxyModel = user as IWebserviceProxyAuthenticationViewModel;
        var sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
        _strWebProtocol = sisConfig.getConfigValue("//webservices//protocol");
        _strWebServiceUrl = sisConfig.getConfigValue("//webservices//url");

        Proxy = sisConfig.getConfigValue("//webservices//proxy");
        ProxyPort = sisConfig.getConfigValue("//webservices//proxy_port");
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri(_strWebProtocol + "://" + _strWebServiceUrl));
        WebProxy proxyObject = new WebProxy();
        // An explicit proxy is attached only when both the host and the port strings are
        // non-empty; otherwise req.Proxy stays whatever WebRequest.Create assigned.
        if (Proxy != "" && ProxyPort != "")
        {
            Uri proxyURI = new Uri("http://" + Proxy + ":" + ProxyPort);
            proxyObject.Address = proxyURI;
            if (proxyModel != null)
            {
                proxyObject.Credentials = new System.Net.NetworkCredential(proxyModel.ProxyUserID,
                    proxyModel.ProxyPassword);
            }

            req.Proxy = proxyObject;
        }

        try
        {
            // Both the user ID and the password must be non-null; an empty string still passes
            // this test and is sent as a credential.
            if (proxyModel != null && proxyModel.ProxyUserID != null && proxyModel.ProxyPassword != null)
            {
                req.Proxy.Credentials = new System.Net.NetworkCredential(proxyModel.ProxyUserID,
                    proxyModel.ProxyPassword);
                // GetResponse throws WebException on a failed or refused request, which lands in
                // the first catch; only a successful response reaches the lines below.
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                resp.Close();
                sisConfig.IsConnectedToInternet = true;

                // If the "WS" registration is not a SimpleSoap, the method returns here after
                // IsConnectedToInternet has already been set to true.
                var ws = _containerProvider.Resolve<ISimpleSoap>("WS") as SimpleSoap;
                if (ws == null)
                {
                    return;
                }

                ws.ProxyUserID = proxyModel.ProxyUserID;
                ws.ProxyPassword = proxyModel.ProxyPassword;

                var showChildWindow = _containerProvider.Resolve<IShowChildWindow>();
                showChildWindow.CloseChildWindow(_containerProvider);

                // Each pending command is cleared right after it runs, so a later successful
                // authentication does not replay it a second time.
                if (ws.InvokingCommand != null)
                {
                    ws.InvokingCommand.Execute(null);
                    ws.InvokingCommand = null;
                    if (ws.NextCommandToExecute != null)
                    {
                        ws.NextCommandToExecute.Execute(null);
                        ws.NextCommandToExecute = null;
                    }
                }
            }
            else
            {
                _customLogger.LogMessageBox(WebserviceInvalidCredentialsText, Category.API,
                    Priority.High);
            }
        }
        catch (WebException webEx)
        {
            _customLogger.LogException(webEx);
            // The proxy-not-set message is chosen only when the configured proxy value is null,
            // both credentials are present and the exception text contains "407"; every other
            // WebException gets the invalid-credentials message.
            if (proxyModel != null && Proxy == null && proxyModel.ProxyUserID != null &&
                proxyModel.ProxyPassword != null && webEx.Message.Contains("407"))
            {
                _customLogger.LogMessageBox(WebserviceProxyNotSetError, Category.API,
                    Priority.High);
            }
            else
            {
                _customLogger.LogMessageBox(WebserviceInvalidCredentialsText, Category.API,
                    Priority.High);
            }
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
            _customLogger.LogMessageBox(WebserviceInvalidCredentialsText, Category.API,
                Priority.High);
        }
    }

    #endregion
}
