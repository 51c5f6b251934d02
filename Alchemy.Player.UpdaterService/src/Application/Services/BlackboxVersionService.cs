/*
 * Works out which BlackBox version is newest among three sources: the installed updater
 * executable's file version, the first line of Version.txt in the pending Blackbox folder, and a
 * version fetched through the download service. GetLatestVersionAsync reads local and pending
 * first, and reads remote only when given a non-empty base URL. It returns pending or remote, in
 * that order, if one beats local, and otherwise local. Missing or unparseable versions become 0.0,
 * so the comparisons never meet null. Fetching the remote version deletes the pending Version.txt,
 * which is why pending is read before it.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterService.DTO;
using Alchemy.Player.UpdaterService.Enums;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Util;
using System.Diagnostics;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class BlackboxVersionService : IVersionService
    {
        #region Constructor

        public BlackboxVersionService(
            ICustomLogger logger, 
            IRegistryWrapper registry,
            IDownloadService downloadService)
        {
            _logger = logger;
            _registry = registry;
            _downloadService = downloadService;
        }

        #endregion


        #region API Methods

        public Version GetLocalVersion()
        {
            if (!File.Exists(UpdaterPath))
            {
                _logger.Log($"Blackbox executable not found at: {UpdaterPath}", 
                    Category.Warning, Priority.Medium);
                return new Version();
            }

            var info = FileVersionInfo.GetVersionInfo(UpdaterPath);
            string? version = info.FileVersion;

            if (Version.TryParse(version, out var parsed))
            {
                return parsed;
            }

            return new Version();
        }

        /// <summary>
        /// Reads Pending\Blackbox\Version.txt, the same file BlackBoxUpdateWorker keeps in its
        /// pending folder. Returns null when the file is missing or its first line does not parse.
        /// </summary>
        public Version? GetPendingVersion()
        {
            string pendingFile = Path.Combine(PendingBase, UrlPath, VersionFilename);
            return ParseVersionFromFile(pendingFile);
        }

        /// <summary>
        /// Gets the latest Blackbox version (evaluate pending, download and compare).
        /// </summary>
        public async Task<UpdateVersionInfo>
            GetLatestVersionAsync(string baseUrl, CancellationToken cancellationToken)
        {
            // --------------------------
            // get latest versions
            // --------------------------
            Version localVersion = GetLocalVersion()!;
            // Pending is read before the remote fetch below, because GetRemoteVersionAsync deletes
            // this same Version.txt.
            Version pendingVersion = GetPendingVersion() ?? new Version();
            Version remoteVersion = new Version();
            // An empty URL skips the network lookup and leaves remote at 0.0, which can never be
            // greater than local. IsReadyAsync relies on this to stay offline.
            if (!string.IsNullOrEmpty(baseUrl))
            {
                remoteVersion = await GetRemoteVersionAsync(baseUrl, cancellationToken) ?? new Version();
            }
            _logger.Log($"Version comparison - Local: {localVersion}, Pending: {pendingVersion}, Remote: {remoteVersion}",
                Category.Info, Priority.Medium);

            // --------------------------
            // compare latest versions
            // --------------------------
            // Check pending version first
            if (pendingVersion != null && pendingVersion > localVersion)
            {
                // Pending wins even when remote is higher: local 1.0, pending 1.1 and remote 1.2
                // return Pending 1.1. Versions compare component by component, and a missing
                // component ranks below zero, so 1.2.0 is lower than 1.2.0.0.
                _logger.Log($"Pending version {pendingVersion} is newer than local {localVersion}", 
                    Category.Info, Priority.High);
                return new UpdateVersionInfo
                {
                    Version = pendingVersion!,
                    Source = UpdateVersionSource.Pending
                };
            }

            // Check remote version
            if (remoteVersion != null && remoteVersion > localVersion)
            {
                // Reached only when pending does not beat local. Remote must be strictly greater,
                // so an equal version falls through to Local.
                _logger.Log($"Remote version {remoteVersion} is newer than local {localVersion}", 
                    Category.Info, Priority.High);
                return new UpdateVersionInfo
                {
                    Version = remoteVersion!,
                    Source = UpdateVersionSource.Remote
                };
            }

            // Return local version if it's the latest
            _logger.Log($"Local version {localVersion} is up to date", 
                Category.Info, Priority.Low);
            // Local is returned when neither other version beats it, including when all three are
            // 0.0.
            return new UpdateVersionInfo
            {
                Version = localVersion!,
                Source = UpdateVersionSource.Local
            };
        }

        /// <summary>
        /// Gets the remote Blackbox version through the download service,
        /// and then deletes the downloaded Version.txt file from the pending folder.
        /// </summary>
        public async Task<Version?> GetRemoteVersionAsync(string baseUrl, CancellationToken cancellationToken)
        {
            // The baseUrl is used only for logging, since the download service call takes no URL.
            string localVersionPath = Path.Combine(PendingBase, UrlPath, VersionFilename);
            try
            {
                _logger.Log($"Fetching remote Blackbox version from: {baseUrl}", 
                    Category.Info, Priority.Low);

                // Get the version from download service - it will handle parsing
                var remoteVersion = await _downloadService.DownloadBlackboxVersionAsync(cancellationToken);
                
                // A null result is passed through, and GetLatestVersionAsync turns it into 0.0.
                if (remoteVersion != null)
                {
                    _logger.Log($"Remote Blackbox version: {remoteVersion}", 
                        Category.Info, Priority.Medium);
                }
                // The delete runs on success; the finally block repeats it so the file is also
                // removed when the download call throws.
                File.Delete(localVersionPath);
                return remoteVersion;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error getting remote Blackbox version: {ex.Message}", 
                    Category.Error, Priority.Medium);
                // A failure returns null, which the caller treats as 0.0, so a failed fetch reads
                // as no remote update rather than as an error.
                return null;
            }
            finally
            {
                // Delete any downloaded files
                FileHandling.SafeDelete(localVersionPath, _logger);
            }
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Only the first line is parsed. An empty file gives an empty string and then null, as
        /// does a single number such as "5", because Version.TryParse needs at least major and
        /// minor; "3.4.1" parses to 3.4.1.
        /// </summary>
        private Version? ParseVersionFromFile(string path)
        {
            if (!File.Exists(path))
                return null;

            string? text = File.ReadAllLines(path).FirstOrDefault() ?? string.Empty;
            if (!Version.TryParse(text, out var version))
                return null;

            return version;
        }

        #endregion


        #region Variables

        private readonly ICustomLogger _logger;
        private readonly IRegistryWrapper _registry;
        private readonly IDownloadService _downloadService;

        // The same CommonApplicationData folders DownloadService and BlackBoxUpdateWorker use.
        public static readonly string UpdaterPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alchemy Systems", "Quatetro", "_Updates", "Blackbox", "BriraTix.Update.Blackbox.exe");
        /// <summary>
        /// The base pending folder without the Blackbox segment. Combined with UrlPath, it must
        /// equal BlackBoxUpdateWorker's PENDING_BASE.
        /// </summary>
        public static readonly string PendingBase = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alchemy Systems", "Quatetro", "_Updates", "Pending");
        public const string VersionFilename = "Version.txt";
        public const string UrlPath = "Blackbox";
        #endregion
    }
}
