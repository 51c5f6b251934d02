/*
 * Finds the base update URL by reading the REST endpoint from configuration, creating a REST
 * client for it and fetching the auto-update tunable. Each lookup builds a fresh client. A failed
 * client creation and an empty tunable are both logged. GetBaseUrl turns any empty result into
 * null, so callers only need to test for null.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    /// <summary>
    /// Determines and constructs the appropriate update URL based on the system configuration and REST tunables.
    /// </summary>
    public class UpdateMetadataService : IUpdateMetadataService
    {
        public const string REST_URL_PATH = "//webservices//rest_url";
        public const string PLAYER_AUTO_UPDATE_URL = "PLAYER_AUTO_UPDATE_URL";

        private readonly IRestService _restService;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ICustomLogger _logger;
        /// <summary>
        /// Read from configuration on every access, so the URI in the failure log is read again
        /// rather than reused from the call to CreateClient.
        /// </summary>
        private string RestUri => _quatetroConfig.GetConfigValue(REST_URL_PATH);

        public UpdateMetadataService(IRestService restService, IQuatetroConfig quatetroConfig, ICustomLogger logger)
        {
            _restService = restService;
            _quatetroConfig = quatetroConfig;
            _logger = logger;
        }


        private string? GetTunable(string tunableName)
        {
            // A client is created on every call because RestService keeps only the latest client,
            // and its GetTunable needs that client to be set.
            if (!_restService.CreateClient(RestUri))
            {
                _logger.Log($"Failed to create REST client for URI: {RestUri}",
                            UpdaterShared.Interfaces.Category.Internet,
                            UpdaterShared.Interfaces.Priority.Normal);

                return null;
            }

            // RestService reports every failure as an empty string, so the check below covers
            // missing values and errors alike.
            var tunableValue = _restService.GetTunable(tunableName);

            if (String.IsNullOrEmpty(tunableValue))
            {
                _logger.Log($"Tunable '{tunableName}' returned null or empty.",
                            UpdaterShared.Interfaces.Category.Internet,
                            UpdaterShared.Interfaces.Priority.Normal);
            }

            return tunableValue;
        }

        public string? GetBaseUrl()
        {
            var baseUrl = GetTunable(PLAYER_AUTO_UPDATE_URL);

            if (string.IsNullOrEmpty(baseUrl))
            {
                _logger.Log($"Base URL from tunable 'PLAYER_AUTO_UPDATE_URL' is null or empty.",
                            UpdaterShared.Interfaces.Category.Internet,
                            UpdaterShared.Interfaces.Priority.Normal);

                return null;
            }

            return baseUrl;
        }
    }
}
