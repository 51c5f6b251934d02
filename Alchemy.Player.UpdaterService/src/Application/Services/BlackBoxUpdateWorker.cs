/*
 * Manages the pending BlackBox update in a folder under CommonApplicationData. DownloadAsync
 * clears that folder and downloads Blackbox.zip into it through the download service.
 * IsNeededAsync and IsReadyAsync ask the version service whether the newest version is remote or
 * already pending. IsValid and AllFilesExist check the files on disk, and Unpack extracts the zip
 * next to the BlackBox updater executable. Every path goes through GetFilePath, so all three
 * tracked files live in PENDING_BASE, the same folder the version service reads Version.txt from.
 * IsReadyAsync reports true only when all three files are present and the zip is non-empty, which
 * is the state Unpack reads from.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Text.Json;
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterService.DTO;
using Alchemy.Player.UpdaterService.Enums;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Alchemy.Player.UpdaterShared.Util;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    /// <summary>
    /// A dedicated updater service for handling BlackBox updates.
    /// This service manages the entire lifecycle of BlackBox updates by:
    /// - Checking if an update is needed
    /// - Downloading update files
    /// - Validating downloaded files
    /// - Cleaning up old files
    /// - Verifying update readiness
    /// The service handles Blackbox.zip, its MD5 hash, and Version.txt.
    /// </summary>
    public class BlackBoxUpdateWorker : IBlackBoxUpdateService
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the BlackBoxUpdateWorker class.
        /// </summary>
        /// <param name="logger">The service used for logging operations</param>
        public BlackBoxUpdateWorker(
            ICustomLogger logger,
            IVersionService versionService,
            IDownloadService downloadService)
        {
            _logger = logger;
            _versionService = versionService;
            _downloadService = downloadService;
        }

        #endregion



        #region API Methods

        /// <summary>
        /// Cleans up a pending BlackBox update.
        /// </summary>
        public void Cleanup()
        {
            _logger.Log($"Cleaning up Blackbox update files", 
                Category.Info, Priority.Low);

            // Deletes each of the three tracked files, including Version.txt.
            // BlackboxVersionService reads that same file as the pending version, so after Cleanup
            // its GetPendingVersion finds no file and returns null.
            foreach (var file in FileList)
            {
                FileHandling.SafeDelete(GetFilePath(file), _logger, false);
            }
        }

        /// <summary>
        /// Downloads BlackBox update files and verifies them.
        /// </summary>
        public async Task<bool> DownloadAsync(string baseUrl, CancellationToken cancellationToken)
        {
            // Any exception from creating the directory or from either download call lands in the
            // catch below, which also cleans up and returns false, so callers only ever see a
            // bool.
            try
            {
                _logger.Log($"Starting Blackbox update download from: {baseUrl}", 
                    Category.Info, Priority.High);

                // First cleanup any existing files
                Cleanup();

                // Ensure directory exists before downloading
                Directory.CreateDirectory(PENDING_BASE);

                
                // -----------------------------------------
                // DOWNLOAD AND VERIFY BLACKBOX.ZIP
                // -----------------------------------------
                var zipRequest = new DownloadRequest
                {
                    DestinationPath = GetFilePath(ZIP_NAME),
                    InstallerName = ZIP_NAME
                };

                // Fetch the Blackbox version before downloading the zip
                var version = await _downloadService.DownloadBlackboxVersionAsync(cancellationToken);

                _logger.Log($"Downloading {ZIP_NAME}...", 
                    Category.Info, Priority.Medium);
                // The request carries only the destination inside PENDING_BASE and the file name;
                // the download service performs the fetch and reports success or a message in its
                // response.
                var zipResponse = await _downloadService.DownloadBlackBoxUpdateAsync(zipRequest);
                // On a failed response the pending files are removed so that IsValid and
                // AllFilesExist do not see a partial or stale zip left from this attempt.
                if (!zipResponse.Success)
                {
                    _logger.Log($"Failed to download {ZIP_NAME}: {zipResponse.Message}", 
                        Category.Error, Priority.High);
                    Cleanup();
                    return false;
                }
                _logger.Log($"Successfully downloaded and verified: {ZIP_NAME}", 
                    Category.Info, Priority.High);

                _logger.Log($"Blackbox update download completed successfully", 
                    Category.Info, Priority.High);
                // The request names only Blackbox.zip. IsReadyAsync also needs Blackbox.zip.md5
                // and Version.txt in PENDING_BASE, because AllFilesExist checks the whole
                // FileList.
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error downloading Blackbox update: {ex.Message}", 
                    Category.Error, Priority.High);
                // Same cleanup as the failed-response path, so an exception partway through does
                // not leave a partial zip for IsValid to accept.
                Cleanup();
                return false;
            }
        }

        /// <summary>
        /// Checks if BlackBox update is needed by comparing versions.
        /// </summary>
        public async Task<bool> IsNeededAsync(string baseUrl, CancellationToken cancellationToken)
        {
            try
            {
                _logger.Log($"Checking if Blackbox update is needed from: {baseUrl}", 
                    Category.Info, Priority.Medium);

                // The trailing slash is trimmed before the URL is passed on. With
                // BlackboxVersionService, a non-empty URL makes it fetch the remote version, while
                // an empty one skips that lookup.
                var versionInfo = await _versionService.GetLatestVersionAsync(baseUrl.TrimEnd('/'), cancellationToken);

                // Only a Remote source counts as needed. If a pending version already beats the
                // local one, GetLatestVersionAsync returns Pending first and this is false, so an
                // update already downloaded is not fetched again. Example: local 1.0, pending 1.1,
                // remote 1.2 gives Pending, so false.
                bool isNeeded = versionInfo.Source == UpdateVersionSource.Remote;
                _logger.Log($"Blackbox update needed: {isNeeded}", 
                    Category.Info, Priority.High);
                return isNeeded;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error checking if Blackbox update is needed: {ex.Message}", 
                    Category.Error, Priority.High);
                // Errors return false, so a failed check reads the same as no update being needed.
                return false;
            }
        }

        /// <summary>
        /// Checks if BlackBox update files are ready for installation.
        /// </summary>
        public async Task<bool> IsReadyAsync(CancellationToken cancellationToken)
        {
            try
            {
                _logger.Log("Checking if Blackbox update is ready...", 
                    Category.Info, Priority.Low);


                // An empty base URL keeps this check offline: BlackboxVersionService then leaves
                // the remote version at 0.0, so only local and pending are compared.
                var versionInfo = await _versionService.GetLatestVersionAsync(string.Empty, cancellationToken);

                // All three conditions must hold: Version.txt must parse to a version above the
                // local executable's, all three tracked files must exist, and the zip must be
                // non-empty. The && chain stops at the first false, so the file checks run only
                // when the pending version wins.
                bool isReady = 
                    versionInfo.Source == UpdateVersionSource.Pending && AllFilesExist() && IsValid();
                _logger.Log($"Blackbox update ready status: {isReady}", 
                    Category.Info, Priority.Medium);
                return isReady;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error checking if Blackbox update is ready: {ex.Message}", 
                    Category.Error, Priority.High);
                return false;
            }
        }

        /// <summary>
        /// Checks only that the zip and its .md5 file exist and that the zip has at least one byte.
        /// The MD5 file's content is not compared with the zip here, and Version.txt is not looked
        /// at.
        /// </summary>
        public bool IsValid()
        {
            try
            {
                string zip = GetFilePath(ZIP_NAME);
                string md5 = GetFilePath(MD5_NAME);

                if (!File.Exists(zip) || !File.Exists(md5))
                {
                    _logger.Log($"Blackbox update files not found (ZIP or MD5 missing)", 
                        Category.Warning, Priority.Medium);
                    return false;
                }

                // Verify size
                FileInfo fileInfo = new FileInfo(zip);
                // A zero-length zip fails even though both files exist.
                if (fileInfo.Length == 0)
                {
                    _logger.Log($"ZIP file is empty", 
                        Category.Warning, Priority.High);
                    return false;
                }

                // File exists and is not empty - content verification is done during download
                _logger.Log("Blackbox update validation: PASSED", 
                    Category.Info, Priority.Medium);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"Error validating Blackbox update: {ex.Message}", 
                    Category.Error, Priority.High);
                return false;
            }
        }

        /// <summary>
        /// Extracts Blackbox.zip into the folder that holds the BlackBox updater executable,
        /// replacing files of the same name, including the executable if the zip contains one. No
        /// validity check is made here; a missing or unreadable zip throws, which is logged and
        /// turned into false.
        /// </summary>
        public bool Unpack()
        {
            string zip = GetFilePath(ZIP_NAME);
            // GetDirectoryName cannot return null here because UpdaterPath is a full path with
            // directories; the null-forgiving operator relies on that.
            string directory = Path.GetDirectoryName(UpdaterPath)!;
            try
            {
                // Entries extracted before a failure stay on disk, so a false result does not mean
                // the target folder is unchanged.
                ZipFile.ExtractToDirectory(zip, directory, overwriteFiles: true);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Requires every name in FileList to exist in PENDING_BASE. On any miss it checks the disk
        /// a second time only to build the list of missing names for the log.
        /// </summary>
        public bool AllFilesExist()
        {
            bool result = FileList.All(filename => File.Exists(GetFilePath(filename)));

            if (!result)
            {
                var missingFiles = FileList.Where(f => !File.Exists(GetFilePath(f))).ToList();
                _logger.Log($"Missing files: {string.Join(", ", missingFiles)}", 
                    Category.Warning, Priority.Low);
            }

            return result;
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Every tracked file is resolved against PENDING_BASE, so changing that value moves every
        /// read, write and delete in this class.
        /// </summary>
        private string GetFilePath(string filename)
        {
            return Path.Combine(PENDING_BASE, filename);
        }

        #endregion


        #region Variables

        private readonly ICustomLogger _logger;
        private readonly IDownloadService _downloadService;
        private readonly IVersionService _versionService;

        /// <summary>
        /// Resolves to ...\Alchemy Systems\Quatetro\_Updates\Pending\Blackbox under
        /// CommonApplicationData. It must equal BlackboxVersionService.PendingBase combined with
        /// its UrlPath, because both classes read or delete Version.txt there.
        /// </summary>
        private static readonly string PENDING_BASE = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alchemy Systems",
            "Quatetro",
            "_Updates",
            "Pending",
            "Blackbox"
        );

        /// <summary>
        /// Same value as BlackboxVersionService.UpdaterPath. Unpack extracts into its directory
        /// while the version service reads the local version from this file, so both copies must
        /// change together.
        /// </summary>
        public static readonly string UpdaterPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Alchemy Systems", "Quatetro", "_Updates", "Blackbox", "BriraTix.Update.Blackbox.exe");
        private const string ZIP_NAME = "Blackbox.zip";
        private const string MD5_NAME = "Blackbox.zip.md5";
        private const string TXT_NAME = "Version.txt";

        /// <summary>
        /// The three files that Cleanup deletes and AllFilesExist requires; adding a name here
        /// makes readiness depend on that file too.
        /// </summary>
        private static readonly string[] FileList = new[]
        {
            ZIP_NAME,
            MD5_NAME,
            TXT_NAME,
        };

        #endregion
    }
}
