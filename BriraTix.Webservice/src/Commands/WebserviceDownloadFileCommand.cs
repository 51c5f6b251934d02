/*
 * Queues a course for download, or routes to the proxy authentication view when proxy credentials
 * are incomplete or the status view model reports a remote server without a proxy connection;
 * before routing, it stores itself as the SOAP client's InvokingCommand.
 */
using System;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Commands
{
    internal class WebserviceDownloadFileCommand: IWebserviceDownloadFileCommand
    {
        private readonly IDownloadQueue _downloadQueue;
        private readonly ISimpleSoap _ws;
        private readonly IWebserviceProxyAuthenticationViewCommand _webserviceProxyAuthenticationViewCommand;
        private readonly IWebserviceWeldaRexStatusViewModel _lmsStatusVm;

        public WebserviceDownloadFileCommand(IDownloadQueue downloadQueue, ISimpleSoap ws, IWebserviceProxyAuthenticationViewCommand webserviceProxyAuthenticationViewCommand, IWebserviceWeldaRexStatusViewModel lmsStatusVm)
        {
            _downloadQueue = downloadQueue;
            _ws = ws;
            _webserviceProxyAuthenticationViewCommand = webserviceProxyAuthenticationViewCommand;
            _lmsStatusVm = lmsStatusVm;
        }

        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object x)
        {
            // && binds tighter than ||, so this matches a set proxy and user with an empty
            // password, or an empty user with a set password. Example: proxy "p", user "",
            // password "" matches neither and goes on to the connectivity check.
            if (!string.IsNullOrEmpty(_ws.Proxy) && !string.IsNullOrEmpty(_ws.ProxyUserID) && string.IsNullOrEmpty(_ws.ProxyPassword) || 
                string.IsNullOrEmpty(_ws.ProxyUserID) && !string.IsNullOrEmpty(_ws.ProxyPassword))
            {
                _ws.InvokingCommand = this;
                _webserviceProxyAuthenticationViewCommand.Execute(null);
            }
            else
            {
                _lmsStatusVm.CheckNetConnectivity();

                if(_lmsStatusVm.isRemoteServer && !_lmsStatusVm.isProxyConnected)
                {
                    _ws.InvokingCommand = this;
                    _webserviceProxyAuthenticationViewCommand.Execute(null);
                }
                else
                {
                    // Any argument other than an IDbCourse throws InvalidCastException here, and
                    // it is not caught.
                    _downloadQueue.AddCourseToQueue((IDbCourse)x);
                }
            }
        }

    }
}
