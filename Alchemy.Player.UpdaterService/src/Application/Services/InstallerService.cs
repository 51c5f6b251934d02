/*
 * Installs a downloaded update package and fetches release notes. LaunchInstaller holds a
 * machine-wide named mutex, clears and refills an extraction folder next to the zip, and picks an
 * .exe from it. It then waits for the main application's process at the registry-recorded install
 * path to exit, confirms the install path, and runs the installer hidden until it finishes,
 * reporting progress from 10 to 100 along the way. The zip and extraction paths live in fields
 * that the private steps read, so they must be set before those steps run. DownloadWhatsNewAsync
 * is separate: it checks that a base URL is configured and asks the download service for the notes
 * file.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;

using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Alchemy.Player.UpdaterShared.Util;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    /// <summary>
    /// Per-run state is kept in _zipPath and _extractDir, which LaunchInstaller overwrites on each
    /// call.
    /// </summary>
    public class InstallerService : IInstallerService
    {
        private readonly ICustomLogger _logger;
        private readonly IRegistryWrapper _registry;
        private readonly IProgressService _progressService;
        private readonly IDownloadService _downloadService;
              private readonly IUpdateMetadataService _updateMetaDataService;
        private const string REGISTRY_PATH = @"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO\";
        private const string APPLICATION_PATH_KEY = "ApplicationPath";
        private const string APP_NAME = "BriraTix.Shell";
        /// <summary>
        /// The Global\ prefix makes the mutex visible across all sessions on the machine, so an
        /// updater in another session also waits on it.
        /// </summary>
        private const string INSTALL_MUTEX_NAME = @"Global\AlchemyUpdaterInstallLock";
        /// <summary>
        /// Set to 30000 in the constructor, so the main application gets 30 seconds to exit before
        /// the install is abandoned.
        /// </summary>
        private readonly int CLOSING_TIMEOUT_MS;
        private const string WHATSNEW_FILENAME = "WhatsNew.xml";
        /// <summary>
        /// Both LocateInstallation and WaitForProcessExit read this key first and use another key
        /// only when it yields null or empty.
        /// </summary>
        private static readonly string _win8PlusKey =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Alchemy Systems\QUATETRO";
        private static readonly string _win7Key =
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO";
        /// <summary>
        /// Filled by LocateInstallation; LaunchInstaller goes on to run the installer only when it
        /// is non-empty.
        /// </summary>
        private string? _installDirectory;
        private string _zipPath;
        private string _extractDir;

        public InstallerService(
            ICustomLogger logger,
            IRegistryWrapper registry,
            IProgressService progressService,
            IDownloadService downloadService,
            IUpdateMetadataService updateMetaDataService)
        {
            _logger = logger;
            _registry = registry;
            _progressService = progressService;
            _downloadService = downloadService;
            _updateMetaDataService = updateMetaDataService;
            CLOSING_TIMEOUT_MS = 30000;
            _zipPath = string.Empty;
            _extractDir = string.Empty;
        }

        /// <summary>
        /// Extracts the update package, waits for the main application to exit,
        /// then launches the installer executable and waits until installation is complete.
        /// </summary>
        public bool LaunchInstaller(string zipPath)
        {
            // This check sits outside the try, so a missing zip throws FileNotFoundException to
            // the caller instead of returning false like the later failures.
            if (!File.Exists(zipPath))
            {
                throw new FileNotFoundException("Installer zip not found.", zipPath);
            }

            // Created with initialOwner false so that ownership comes only from the timed wait
            // below; it is disposed on leaving the method, after the finally block releases it.
            using var installMutex = new Mutex(false, INSTALL_MUTEX_NAME);
            bool lockAcquired = false;

            try
            {
                // --- Prevent concurrent installation ---
                lockAcquired = installMutex.WaitOne(TimeSpan.FromSeconds(5));
                // WaitOne gives up after five seconds, and returning here leaves lockAcquired
                // false, so the finally block neither cleans up nor releases a mutex this call
                // does not own.
                if (!lockAcquired)
                {
                    _logger.Log("Another update is already in progress. Aborting launch.",
                        Category.System, Priority.Normal);
                    return false;
                }

                // Example: for a zip at X\pkg.zip the extraction folder is X\_extracted\pkg, which
                // lies inside the zip's own folder that DeleteUpdatePackage later removes.
                _zipPath = zipPath;
                _extractDir = Path.Combine(
                    Path.GetDirectoryName(_zipPath)!, "_extracted",
                    Path.GetFileNameWithoutExtension(_zipPath));

                // Old extraction output must be gone first, because the two-argument
                // ExtractToDirectory throws when a file it would write already exists.
                PrepareExtractionDirectory();
                _progressService.ReportProgress(10);

                ExtractInstallerPackage();
                _progressService.ReportProgress(20);

                // A null from FindInstallerExe becomes an exception here, which the catch below
                // turns into a logged false.
                var exePath = FindInstallerExe()
                             ?? throw new InvalidOperationException("No .exe installer found in extracted zip.");
                _progressService.ReportProgress(30);

                // This only waits; nothing here asks the application to close. A false result
                // means it was still running after the timeout or its install path could not be
                // read, and the install is skipped.
                if (!WaitForProcessExit(APP_NAME, CLOSING_TIMEOUT_MS))
                {
                    _logger.Log("Main app did not exit gracefully.", Category.System, Priority.Normal);
                    return false;
                }
                _progressService.ReportProgress(40);

                // Throws DirectoryNotFoundException when no install path is in the registry, which
                // ends the run through the catch below.
                LocateInstallation();
                _progressService.ReportProgress(50);

                // The result is the installer's own verdict: true only for exit code zero.
                return RunInstaller(exePath);
            }
            catch (Exception ex)
            {
                _logger.Log($"Installer launch failed: {ex.Message}", Category.Exception, Priority.Normal);
                return false;
            }
            finally
            {
                // Cleanup runs on success and on every failure after the lock was taken, so the
                // downloaded package is removed even when installation failed. Progress 90 and 100
                // are reported here, after RunInstaller's 80.
                if (lockAcquired)
                {
                    _logger.Log("Releasing installation lock.", Category.System, Priority.Low);
                    _progressService.ReportProgress(90);
                    DeleteUpdatePackage();
                    // Released on the same thread that acquired it, as Mutex requires, and only
                    // after the package delete has finished while the lock was still held.
                    installMutex.ReleaseMutex();
                    _progressService.ReportProgress(100);
                }
            }
        }


        /// <summary>
        /// Downloads the "WhatsNew.xml" release notes file from the base URL defined
        /// by the "PLAYER_AUTO_UPDATE_URL" tunable into the specified destination directory.
        /// </summary>
        /// <param name="destinationDirectory">The target directory where the file will be saved.</param>
        public async Task DownloadWhatsNewAsync(string destinationDirectory)
        {
            try
            {
                // The URL is only tested for presence here; the request passed on carries just the
                // destination path and the file name.
                var baseUrl = _updateMetaDataService.GetBaseUrl();
                if (string.IsNullOrWhiteSpace(baseUrl))
                {
                    _logger.Log("PLAYER_AUTO_UPDATE_URL tunable not configured. Skipping WhatsNew download.",
                        Category.Internet, Priority.Medium);
                    throw new InvalidOperationException("PLAYER_AUTO_UPDATE_URL tunable not configured.");
                }

                // CreateDirectory does nothing if the folder already exists, so repeat downloads
                // reuse it.
                Directory.CreateDirectory(destinationDirectory);
                var fullPath = Path.Combine(destinationDirectory, WHATSNEW_FILENAME);
                await DownloadWhatsNewFromHttpAsync(fullPath);
            }
            catch (Exception ex)
            {
                _logger.Log($"Error in DownloadWhatsNewAsync: {ex.Message}", Category.Exception, Priority.Medium);
                throw;
            }
        }

        private async Task DownloadWhatsNewFromHttpAsync(string destinationPath)
        {
            try
            {
                _logger.Log($"Downloading WhatsNew.xml to {destinationPath}", Category.System, Priority.Normal);
                var request = new DownloadRequest { DestinationPath = destinationPath, InstallerName = WHATSNEW_FILENAME };
                // A failed response is logged and turned into an InvalidOperationException with
                // the service's message. The catch below logs it again, and DownloadWhatsNewAsync
                // logs it once more before it reaches the caller.
                var response = await _downloadService.DownloadFileAsync(request, false);

                if (response.Success)
                {
                    _logger.Log("WhatsNew.xml downloaded successfully", Category.System, Priority.Normal);
                }
                else
                {
                    _logger.Log($"Failed to download WhatsNew.xml: {response.Message}", Category.Exception, Priority.Medium);
                    throw new InvalidOperationException(response.Message);
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Unknown error downloading WhatsNew.xml: {ex.Message}", Category.Exception, Priority.Medium);
                throw;
            }
        }

        private void PrepareExtractionDirectory()
        {
            // Nothing happens when the folder is absent, as on a first run for this package name.
            if (Directory.Exists(_extractDir))
            {
                _logger.Log($"Cleaning up old extraction directory: {_extractDir}", Category.System, Priority.Low);
                _extractDir.SafeDelete(_logger, true);
            }
        }

        private void ExtractInstallerPackage()
        {
            try
            {
                _logger.Log($"Extracting {_zipPath} to {_extractDir}...", Category.System, Priority.Normal);
                ZipFile.ExtractToDirectory(_zipPath, _extractDir);
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to extract installer: {ex.Message}", Category.Exception, Priority.Normal);
                throw;
            }
        }

        private bool RunInstaller(string exePath)
        {
            try
            {
                _logger.Log($"Launching extracted installer: {exePath}", Category.System, Priority.Normal);

                // UseShellExecute must be false for CreateNoWindow to take effect, and the working
                // directory is the installer's own folder, so files it opens by relative path are
                // found there.
                var startInfo = new ProcessStartInfo
                {
                    FileName = exePath,
                    Arguments = $" /s /w /v\"/qn\"",
                    WorkingDirectory = Path.GetDirectoryName(exePath),
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // Process.Start can return null without throwing, and that case is reported as a
                // failed install rather than as an exception.
                using var process = Process.Start(startInfo);
                if (process is null)
                {
                    _logger.Log("Failed to start installer process.", Category.Exception, Priority.Normal);
                    return false;
                }

                // Blocks with no timeout, so a hung installer keeps the install mutex held until
                // it exits.
                process.WaitForExit();
                _progressService.ReportProgress(80);

                _logger.Log($"Installer finished executing with exit code {process.ExitCode}.", Category.System, Priority.Normal);
                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to launch installer: {ex.Message}", Category.Exception, Priority.Normal);
                return false;
            }
        }

        private void LocateInstallation()
        {
            // Example: if the WOW6432Node value is missing or empty, the plain SOFTWARE key is
            // tried; if both are empty, the method logs "NULL" and then throws.
            var path = _registry.GetValue(_win8PlusKey, APPLICATION_PATH_KEY, null)?.ToString();

            if (string.IsNullOrEmpty(path))
            {
                _logger.Log("WOW6432 path not found, trying base key (possible 32-bit OS).",
                            Category.System,
                            Priority.Normal);

                path = _registry.GetValue(_win7Key, APPLICATION_PATH_KEY, null)?.ToString();
            }

            _installDirectory = path;

            _logger.Log("Install path resolved to: " + (_installDirectory ?? "NULL"),
                        Category.System,
                        Priority.Normal);



            if (string.IsNullOrEmpty(_installDirectory))
            {
                throw new DirectoryNotFoundException("Could not locate Alchemy Player Installation");
            }
        }

        private bool WaitForProcessExit(string processName, int timeout)
        {
            try
            {
                // Looked up as LocateInstallation does: the 32-bit view first, then the base key.
                var path = _registry.GetValue(_win8PlusKey, APPLICATION_PATH_KEY, null)?.ToString();
                if (string.IsNullOrEmpty(path))
                {
                    path = _registry.GetValue(REGISTRY_PATH, APPLICATION_PATH_KEY, null)?.ToString();
                }

                if (string.IsNullOrEmpty(path))
                {
                    _logger.Log($"Player install path not found in registry.", Category.System, Priority.Normal);
                    return false;
                }

                // Trailing backslashes are trimmed on both sides, so a registry value ending in
                // "\" still matches the directory of a running executable, which has none.
                var expectedPath = Path.GetFullPath(path.TrimEnd('\\'));

                // Among processes with the application's name, only one whose executable sits
                // directly in the install directory counts, and a same-named process elsewhere is
                // ignored.
                var process = Process.GetProcessesByName(processName)
                    .FirstOrDefault(p =>
                    {
                        try
                        {
                            // MainModule can throw for processes this service cannot inspect, and
                            // a null file name leads to GetFullPath on an empty string, which
                            // throws; both cases end in the catch below.
                            var fullPath = Path.GetFullPath(Path.GetDirectoryName(p.MainModule?.FileName)?.TrimEnd('\\') ?? string.Empty);
                            return fullPath.Equals(expectedPath, StringComparison.OrdinalIgnoreCase);
                        }
                        catch
                        {
                            return false; // Skip processes we can’t access
                        }
                    });

                // Finding no matching process counts as success, so the install proceeds at once.
                if (process == null)
                {
                    _logger.Log($"No running process found for {processName} at expected path.", Category.System, Priority.Low);
                    return true; // Not running from the right place — safe to proceed
                }

                _logger.Log($"Waiting for process {processName} to exit...", Category.System, Priority.Normal);

                // WaitForExit with a timeout returns false if the process is still alive when the
                // timeout elapses.
                if (!process.WaitForExit(timeout))
                {
                    _logger.Log($"Process {processName} did not exit within {timeout}ms.", Category.System, Priority.Normal);
                    return false;
                }

                _logger.Log($"Process {processName} exited successfully.", Category.System, Priority.Normal);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Log($"Unexpected error in WaitForProcessExit: {ex.Message}", Category.Exception, Priority.Normal);
                return false;
            }
        }

        private void DeleteUpdatePackage()
        {
            _logger.Log("Beginning update directory cleanup.", Category.System, Priority.Normal);

            // GetParent of the zip path gives the folder that holds the zip, the extraction folder
            // and any downloaded notes file, and that folder is then passed to SafeDelete.
            var parentDir = Directory.GetParent(_zipPath)?.FullName;
            if (!string.IsNullOrEmpty(parentDir))
            {
                // The notes file is removed with its own file-level SafeDelete call before its
                // folder is handled.
                var whatsNewPath = Path.Combine(parentDir, WHATSNEW_FILENAME);
                if (File.Exists(whatsNewPath))
                {
                    _logger.Log($"Deleting temporary WhatsNew.xml: {whatsNewPath}", Category.System, Priority.Normal);
                    whatsNewPath.SafeDelete(_logger, false);
                }

                parentDir.SafeDelete(_logger, true);
            }

            // Also delete WhatsNew.xml and its .md5 file from Pending folder if they exist
            CleanupWhatsNewFromPending();

            _logger.Log("Cleanup complete.", Category.System, Priority.Normal);
        }

        /// <summary>
        /// Cleans up WhatsNew.xml and WhatsNew.xml.md5 files from the Pending folder
        /// in _Updates that have been left behind by the update process.
        /// </summary>
        private void CleanupWhatsNewFromPending()
        {
            try
            {
                // This folder is built from CommonApplicationData and does not depend on the zip's
                // location, so it is cleaned even when the package was stored elsewhere.
                var commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var pendingPath = Path.Combine(commonAppDataPath, "Alchemy Systems", "Quatetro", "_Updates", "Pending", "Player");

                var whatsNewXmlPath = Path.Combine(pendingPath, WHATSNEW_FILENAME);
                // The checksum file name is the notes file name with ".md5" appended.
                var whatsNewMd5Path = whatsNewXmlPath + ".md5";

                // Delete WhatsNew.xml if it exists
                if (File.Exists(whatsNewXmlPath))
                {
                    _logger.Log($"Deleting WhatsNew.xml from Pending: {whatsNewXmlPath}", Category.System, Priority.Normal);
                    whatsNewXmlPath.SafeDelete(_logger, false);
                }

                // Delete WhatsNew.xml.md5 if it exists
                if (File.Exists(whatsNewMd5Path))
                {
                    _logger.Log($"Deleting WhatsNew.xml.md5 from Pending: {whatsNewMd5Path}", Category.System, Priority.Normal);
                    whatsNewMd5Path.SafeDelete(_logger, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a cleanup failure cannot throw out of the
                // finally block that calls it.
                _logger.Log($"Error cleaning up WhatsNew.xml from Pending: {ex.Message}", Category.Exception, Priority.Medium);
            }
        }


        private string? FindInstallerExe()
        {
            try
            {
                // Searches every subfolder, and when several .exe files exist, whichever GetFiles
                // lists first is chosen; that order is not guaranteed.
                var exes = Directory.GetFiles(_extractDir, "*.exe", SearchOption.AllDirectories);
                return exes.Length > 0 ? exes[0] : null;
            }
            catch (Exception)
            {
                // A search error and an empty result both return null, so the caller reports
                // either one as no installer found.
                return null;
            }
        }
    }
}
