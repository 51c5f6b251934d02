/*
 * Fills the "WS" ISimpleSoap instance from the container with the endpoint, identity, credential
 * and proxy settings that later requests carry. Values come from configuration paths, the registry
 * service, the algorithms service and the local machine. The account password is decoded and then
 * hashed, while the proxy password is only decoded. Any exception is logged and skips the rest of
 * the assignments, so the instance can be left partly configured.
 */
using System;
using BriraTix.Core.Interface;
using BriraTix.Core;
using BriraTix.Core.Infrastructure;
using Prism.Ioc;

namespace BriraTix.Webservice.Model
{
    public class LmsAdminRefreshSimpleSoap : ILmsAdminRefreshSimpleSoap
    {
        private IQuatetroConfig _sisConfig;
        private ISimpleSoap _ws;  

        public void RefreshLmsSettings(IContainerProvider containerProvider)
        {
            try
            {
                _sisConfig = containerProvider.Resolve<IQuatetroConfig>();
                IQuatetroRegistry reg = containerProvider.Resolve<IQuatetroRegistry>();
                IAlgorithms algorithm = containerProvider.Resolve<IAlgorithms>();

                _ws = containerProvider.Resolve<ISimpleSoap>("WS");

                _ws.Url = _sisConfig.getConfigValue("//webservices//url");
                _ws.WebserviceUrl = _ws.Protocol + "://" + _ws.Url;
                _ws.Decoding = "deflate";
                // Escaped here because the SOAP header inserts Worksite without escaping it.
                _ws.Worksite = System.Security.SecurityElement.Escape(_sisConfig.getConfigValue("//webservices//location"));
                _ws.UserID = _sisConfig.getConfigValue("//webservices//userid");
                var auth = containerProvider.Resolve<IAuthenticate>();
                var temp = algorithm.DecodeRC4Hash(auth, _sisConfig.getConfigValue("//webservices//password"));
                // What is stored is the MD5 hash of the decoded value, and that hash is what the
                // SOAP header sends as the password.
                _ws.Password = algorithm.getMd5Hash(temp);
                _ws.MacAddress = _ws.GetMACAddress();
                _ws.MachineName = Environment.MachineName;
                _ws.OperatingSystem = GetRegistry.GetWindowsVersion();  
                _ws.QuatetroVersion = reg.PlayerVersion;
                _ws.WebserviceVersion = "6.0";
                _ws.Proxy = _sisConfig.getConfigValue("//webservices//proxy");
                _ws.ProxyPort = _sisConfig.getConfigValue("//webservices//proxy_port");
                _ws.ProxyUserID = _sisConfig.getConfigValue("//webservices//proxy_userid");
                // Only decoded, not hashed, because it becomes the proxy's NetworkCredential
                // password.
                _ws.ProxyPassword = algorithm.DecodeRC4Hash(auth, _sisConfig.getConfigValue("//webservices//proxy_password"));
                _ws.QuatetroRoleToken = reg.ManagerQuatetroToken;
            }
            catch (Exception w)
            {
                containerProvider.Resolve<ICustomLogger>().LogException(w);
            }
        }

    }
}
