/*
 * Decides whether a newer player build exists by comparing the version stored in the registry with
 * the version text published under the update base URL. GetStatusAsync reads both strings and
 * parses each with Version.TryParse. It flags an update only when both parse and the remote
 * version is strictly greater. The remote URL is resolved once through the metadata service and
 * cached in a field for later checks. A read error on either side is logged and becomes null,
 * which simply gives no update.
 */
using System.Net.Http;

using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class UpdateStatusService : IUpdateStatusService
    {
        private const string REGISTRY_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO";
        private const string REGISTRY_KEY = "PlayerVersion";

        private readonly ICustomLogger _logger;
        private readonly HttpClient _httpClient;
        private readonly IUpdateMetadataService _updateMetaDataService;
         private readonly IRegistryWrapper _registry;
        /// <summary>
        /// Stays null until a base URL is found, and a failed lookup leaves it empty so the next
        /// check tries again.
        /// </summary>
        private string? _remoteVersionUrl;

        public UpdateStatusService(IUpdateMetadataService updateMetaDataService, IHttpClientFactory httpClientFactory, ICustomLogger logger, IRegistryWrapper registy)
        {
            _logger = logger;
            _registry = registy;
            _updateMetaDataService = updateMetaDataService;
           
            // Uses the named client registered as ApiHostClient, so its settings come from that
            // registration.
            _httpClient = httpClientFactory.CreateClient("ApiHostClient");
        }

        public async Task<UpdateStatus> GetStatusAsync()
        {
            _logger.Log("Checking for Player updates", Category.System, Priority.Normal);

            string? localVersionStr = ReadLocalPlayerVersion();
            var remoteVersionStr = await GetRemoteVersionAsync();

            _logger.Log($"Local version: {localVersionStr}", Category.System, Priority.Normal);
            _logger.Log($"Remote version: {remoteVersionStr}", Category.System, Priority.Normal);

            Version? localVersion = null;
            Version? remoteVersion = null;
            bool updateAvailable = false;

            if (System.Version.TryParse(localVersionStr, out var parsedLocal))
            {
                localVersion = parsedLocal;
            }
            else
            {
                _logger.Log($"Could not parse local version string: {localVersionStr}", Category.Internet, Priority.Normal);
            }

            if (System.Version.TryParse(remoteVersionStr, out var parsedRemote))
            {
                remoteVersion = parsedRemote;
            }
            else
            {
                _logger.Log($"Could not parse remote version string: {remoteVersionStr}", Category.Internet, Priority.Normal);
            }

            // Version compares component by component, so local 1.2.3 against remote 1.10.0
            // reports an update, which a plain string comparison would not. An equal or older
            // remote version, or a side that failed to parse, gives false.
            if (localVersion != null && remoteVersion != null && remoteVersion > localVersion)
            {
                updateAvailable = true;
                _logger.Log($"Update available: {localVersion} -> {remoteVersion}", Category.System, Priority.Normal);
            }
            else
            {
                _logger.Log("No update available.", Category.System, Priority.Normal);
            }

            // This method always returns Downloaded and InstallRequested as false. LastChecked
            // uses local time, not UTC.
            return new UpdateStatus
            {
                UpdateAvailable = updateAvailable,
                Downloaded = false,
                InstallRequested = false,
                LastChecked = DateTime.Now,
                AvailableVersion = remoteVersion,
                CurrentVersion = localVersion
            };
        }


        private string? ReadLocalPlayerVersion()
        {
            try
            {
                // A null result is treated as the value being absent: it is logged and the null is
                // passed on to the caller.
                var versionString = _registry.GetValue(REGISTRY_PATH, REGISTRY_KEY, null)?.ToString();

                if (versionString is null)
                {
                    _logger.Log(@"Registry key not found: HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO\PlayerVersion",
                        Category.Internet, Priority.Normal);
                }

                return versionString;
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to read local player version from registry.",
                    Category.Exception, Priority.Normal);
                _logger.LogException(ex);
                return null;
            }
        }

        private async Task<string?> GetRemoteVersionAsync()
        {
            if (string.IsNullOrWhiteSpace(_remoteVersionUrl))
            {
                _remoteVersionUrl = _updateMetaDataService.GetBaseUrl();
                if (string.IsNullOrWhiteSpace(_remoteVersionUrl))
                {
                    _logger.Log("Remote version URL is not configured.",
                        Category.Internet, Priority.Normal);
                    return null;
                }

                // Appended with no separator, so the base URL must end with its own slash; for
                // example, a base ending in /updates/ becomes /updates/Version.txt.
                _remoteVersionUrl += "Version.txt";
            }

            try
            {
                // GetStringAsync throws on a non-success status code as well as on a network
                // failure, and both go to the catch below. Trim removes surrounding whitespace,
                // such as a trailing newline, before the text is parsed.
                var response = await _httpClient.GetStringAsync(_remoteVersionUrl);
                return response.Trim();
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to fetch remote version from URL '{_remoteVersionUrl}'.",
                    Category.Exception, Priority.Normal);
                _logger.LogException(ex);
                return null;
            }
        }
    }
}
