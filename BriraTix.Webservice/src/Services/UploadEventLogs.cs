/*
 * Checks that the server can be reached, builds a REST client and signs in through RestSignIn. It
 * then posts one event log made of fixed severity, product and message values plus the analytics
 * gathered at that moment, and signs out only if this call did the sign-in. Each failure along the
 * way ends the upload with a log entry, and no exception leaves Upload.
 */
using System;
using Alchemy.RestApi.Interfaces;
using BriraTix.Core.Interface;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Posts an event log with this machine's analytics to the server.
    /// </summary>
    public class UploadEventLogs : IUploadEventLogs
    {
        /// <summary>
        /// These three values are the same on every post; only the analytics change.
        /// </summary>
        private const string Severity = "info";
        private const string Product = "player";
        private const string Message = "Player analytics";
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ISimpleSoap _ws;
        private readonly IAuthenticate _authenticate;
        private readonly IRestEventLog _restEventLog;
        private readonly INetConnection _netConnection;
        private readonly IGatherAnalyticsService _gatherAnalyticsService;
        private readonly ITokenManager _tokenManager;

        public UploadEventLogs(ICustomLogger customLogger, IQuatetroConfig quatetroConfig, ISimpleSoap ws, IAuthenticate authenticate,
            IRestEventLog restEventLog, INetConnection netConnection, IGatherAnalyticsService gatherAnalyticsService, ITokenManager tokenManager)
        {
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _ws = ws;
            _authenticate = authenticate;
            _restEventLog = restEventLog;
            _netConnection = netConnection;
            _gatherAnalyticsService = gatherAnalyticsService;
            _tokenManager = tokenManager;
        }

        /// <summary>
        /// Failures are only logged: closing the player never waits on the server's answer.
        /// </summary>
        public void Upload()
        {
            try
            {
                // Unlike the record upload, a missing connection leaves IsConnectedToInternet as
                // it is.
                if (!_netConnection.CheckNetConnectivity())
                {
                    _customLogger.Log("QUATETRO tracker -- Upload Event Logs skipped, no connection", Category.Info, Priority.Low);
                    return;
                }

                var restClient = RestSignIn.CreateClient(_restEventLog, _ws, _quatetroConfig);
                // signedIn is false when the signed-in manager's role token is used, so that
                // session is not ended below.
                var token = RestSignIn.SignIn(_restEventLog, restClient, _tokenManager, _authenticate, _quatetroConfig, out var signedIn);
                if (token == null)
                {
                    _customLogger.Log("QUATETRO tracker -- Upload Event Logs: could not sign in to the server", Category.Warn, Priority.Medium);
                    return;
                }

                // GetAnalytics runs only here, after sign-in succeeded; a refusal is logged with
                // the status code and the error message, which may be absent.
                if (!_restEventLog.PostEventLog(restClient, token, Severity, Product, Message, _gatherAnalyticsService.GetAnalytics(),
                        out _, out var statusCode, out _, out var errorResponse))
                {
                    _customLogger.Log($"QUATETRO tracker -- Upload Event Logs refused: {statusCode} {errorResponse?.message}", Category.Warn, Priority.Medium);
                }

                // Reached after both an accepted and a refused post.
                if (signedIn)
                {
                    _restEventLog.Logout(restClient, token, out _, out _, out _);
                }
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
