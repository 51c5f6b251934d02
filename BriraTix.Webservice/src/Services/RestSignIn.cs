using System.Net;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Interface;
using RestSharp;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// The REST client and sign-in shared by the upload and download services: the client goes to
    /// rest_url with the SOAP client's protocol and proxy, and signs in with the role token of
    /// the signed-in manager, else with the configured webservice user.
    /// </summary>
    internal static class RestSignIn
    {
        internal static IRestClient CreateClient(IRestBase restBase, ISimpleSoap ws, IQuatetroConfig quatetroConfig)
        {
            IWebProxy proxy = null;
            if (!string.IsNullOrEmpty(ws.Proxy))
            {
                proxy = new WebProxy("http://" + ws.Proxy + ":" + ws.ProxyPort)
                {
                    Credentials = new NetworkCredential(ws.ProxyUserID, ws.ProxyPassword)
                };
            }

            return restBase.CreateRestClient(ws.Protocol, quatetroConfig.getConfigValue("//webservices//rest_url"), proxy);
        }

        /// <summary>
        /// Returns null when the sign-in fails; signedIn tells the caller to sign out when done.
        /// </summary>
        internal static IAuthenticationToken SignIn(IRestBase restBase, IRestClient restClient, ITokenManager tokenManager,
            IAuthenticate authenticate, IQuatetroConfig quatetroConfig, out bool signedIn)
        {
            signedIn = false;
            if (!string.IsNullOrEmpty(tokenManager.GetQuatetroRoleToken()))
            {
                return tokenManager.GetQuatetroRoleAuthenticationToken();
            }

            var userId = quatetroConfig.getConfigValue("//webservices//userid");
            var password = authenticate.DecodeRC4Hash(quatetroConfig.getConfigValue("//webservices//password"));
            if (restBase.Login(restClient, userId, password, out var token, out _, out _, out _) && token != null)
            {
                signedIn = true;
                return token;
            }

            return null;
        }
    }
}
