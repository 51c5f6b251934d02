using System;
using System.Net.Sockets;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Tells whether the learning management server can be reached: a connection is opened to the
    /// host of the configured webservice url (https, as the SOAP client uses), or to the proxy
    /// when one is set.
    /// </summary>
    public class NetConnection : INetConnection
    {
        private const int ConnectTimeoutMilliseconds = 5000;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ICustomLogger _customLogger;

        public NetConnection(IQuatetroConfig quatetroConfig, ICustomLogger customLogger)
        {
            _quatetroConfig = quatetroConfig;
            _customLogger = customLogger;
        }

        public bool CheckNetConnectivity()
        {
            try
            {
                string host;
                int port;
                var proxy = _quatetroConfig.getConfigValue("//webservices//proxy");
                if (!string.IsNullOrEmpty(proxy))
                {
                    host = proxy;
                    port = Convert.ToInt32(_quatetroConfig.getConfigValue("//webservices//proxy_port"));
                }
                else
                {
                    var url = new Uri("https://" + _quatetroConfig.getConfigValue("//webservices//url"));
                    host = url.Host;
                    port = url.Port;
                }

                using var client = new TcpClient();
                return client.ConnectAsync(host, port).Wait(ConnectTimeoutMilliseconds) && client.Connected;
            }
            catch (Exception ex)
            {
                _customLogger.Log("QUATETRO tracker -- No connection to the server: " + ex.Message, Category.Info, Priority.Low);
                return false;
            }
        }
    }
}
