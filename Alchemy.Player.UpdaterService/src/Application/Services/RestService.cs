/*
 * Fetches named tunables from a server through a REST client and turns every failure into a logged
 * message plus a neutral result. CreateClient must run first, because it stores the client that
 * GetTunable depends on. Until a client exists, GetTunable logs and returns an empty string.
 * GetTunable passes the name through GetTunableValue to the tunables helper and converts the
 * returned value to text. A null value, a missing client and an exception all end in an empty
 * string.
 */
using System.Net;

using Alchemy.RestApi;
using Alchemy.RestApi.Interfaces;

using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;

using RestSharp;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class RestService : IRestService
    {
        private readonly ICustomLogger _logger;
        private readonly IRestTunables _restTunables;
        private RestBase? _restBase;
        private IRestClient? _restClient;

        public RestService(IRestTunables restTunables, ICustomLogger logger)
        {
            _restTunables = restTunables;
            _logger = logger;
        }


        /// <summary>
        /// Each call replaces any client created earlier, so the URL from the most recent call
        /// wins. If construction throws, the exception is logged and false is returned instead.
        /// </summary>
        public bool CreateClient(string restUrl)
        {
            try
            {
                _restBase = new RestBase("Player");
                _restClient = _restBase.CreateRestClient("https", restUrl);
                return _restClient is not null;
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to create REST client for URL: {restUrl}", UpdaterShared.Interfaces.Category.Internet, UpdaterShared.Interfaces.Priority.Normal);
                _logger.LogException(ex);
                return false;
            }
        }

        public string GetTunable(string tunable)
        {
            try
            {
                if (_restClient is not null)
                {
                    // The status code and description are used only to build the log message when
                    // no value comes back.
                    var value = GetTunableValue(tunable, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse);

                    if (value is not null)
                    {
                        return value?.ToString() ?? string.Empty;
                    }

                    var errorMessage = $"Tunable '{tunable}' returned null. Status: {statusCode} - {statusDescription}";
                    LogDownloadError(errorMessage);
                }
                else
                {
                    LogDownloadError($"Get tunable '{tunable}' failed: no internet connectivity or REST client not created.");
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Exception during GetTunable", UpdaterShared.Interfaces.Category.Internet, UpdaterShared.Interfaces.Priority.Normal);
                _logger.LogException(ex);
            }

            // Every failure path ends here, so a caller cannot tell a missing tunable from an
            // empty one or from a network error.
            return string.Empty;
        }

        private object? GetTunableValue(string tunableName, out HttpStatusCode statusCode, out string statusDescription, out IErrorResponse errorResponse)
        {
            // This is reached only from GetTunable after it has checked that _restClient is set,
            // which is why the null-forgiving operator is used.
            _restTunables.GetTunable(_restClient!, tunableName, out ITunable? serverTunable, out statusCode, out statusDescription, out errorResponse);

            if (serverTunable is not null)
            {
                return serverTunable.value;
            }

            return null;
        }

        private void LogDownloadError(string error)
        {
            _logger.Log(error, UpdaterShared.Interfaces.Category.Internet, UpdaterShared.Interfaces.Priority.Normal);
        }
    }
}
