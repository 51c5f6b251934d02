/*
 * Loads an XML settings file from a fixed path into one shared XmlDocument and logs whether it was
 * found. A missing file leaves the document empty and sets up no watching, while a file that
 * exists but fails to load is logged and the error rethrown. When the file loads, a watcher on its
 * folder restarts a one-shot timer on each change; when the timer fires, the file is reloaded and
 * ConfigFileChanged is raised. GetConfigValue reloads the file on every call under a lock on the
 * document, then reads one XPath value.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;

using System;
using System.IO;
using System.Xml;

namespace Alchemy.Player.UpdaterService.Application.Services.Infrastructure
{
    /// <summary>
    /// Provides access to quatetro-specific XML configuration values loaded from quatetro_specific.xml.
    /// This class reads and exposes settings used by the application at runtime.
    /// </summary>
    public class QuatetroConfig : IQuatetroConfig, IDisposable
    {
        public XmlDocument Doc { get; set; }
        public string XmlFileName { get; set; }

        private readonly ICustomLogger _logger;
        private readonly FileSystemWatcher? _watcher;
        private readonly System.Threading.Timer? _debounceTimer;
        private bool _disposed;

        public event EventHandler? ConfigFileChanged;

        public QuatetroConfig(ICustomLogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            XmlFileName = "C:\\ProgramData\\Alchemy Systems\\Quatetro\\DATA\\quatetro_specific.xml";
            Doc = new XmlDocument();

            try
            {
                if (File.Exists(XmlFileName))
                {
                    LoadXml();
                    _logger.Log($"Loaded config file {XmlFileName}", UpdaterShared.Interfaces.Category.System, UpdaterShared.Interfaces.Priority.Normal);
                }
                else
                {
                    _logger.Log($"Config file {XmlFileName} not found", UpdaterShared.Interfaces.Category.System, UpdaterShared.Interfaces.Priority.Normal);
                    // Returning here skips the watcher and timer setup, so both stay null, which
                    // is why Dispose uses null-conditional calls.
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to load config file {XmlFileName}", UpdaterShared.Interfaces.Category.Exception, UpdaterShared.Interfaces.Priority.Normal);
                _logger.LogException(ex);
                // Rethrowing makes construction fail when the file exists but cannot be parsed.
                throw;
            }

            // Setup FileSystemWatcher to monitor config file changes
            var directoryPath = Path.GetDirectoryName(Path.GetFullPath(XmlFileName));
            var fileName = Path.GetFileName(XmlFileName);

            if (string.IsNullOrEmpty(directoryPath) || string.IsNullOrEmpty(fileName))
            {
                throw new InvalidOperationException($"Invalid config file path: {XmlFileName}");
            }

            // Only write-time and size changes of this one file name raise events.
            _watcher = new FileSystemWatcher(directoryPath)
            {
                Filter = fileName,
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size
            };
            _watcher.Changed += OnFileSystemChanged;
            _watcher.EnableRaisingEvents = true;

            // Infinite due time and period keep the timer idle until the first file change
            // schedules it.
            _debounceTimer = new System.Threading.Timer(OnDebounceTimerElapsed, null, Timeout.Infinite, Timeout.Infinite);

            _logger.Log($"FileSystemWatcher initialized for config file monitoring", UpdaterShared.Interfaces.Category.System, UpdaterShared.Interfaces.Priority.Normal);
        }

        private void LoadXml()
        {
            // FileShare.ReadWrite lets the file be opened even while another process still holds
            // it open for writing.
            using var fileStream = new FileStream(XmlFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            Doc.Load(fileStream);
        }

        /// <summary>
        /// Each change event pushes the single firing 500 ms further out, so a burst of events
        /// produces one reload, 500 ms after the last event.
        /// </summary>
        private void OnFileSystemChanged(object sender, FileSystemEventArgs e)
        {
            // Debounce: restart timer to wait 500ms for file write to complete
            _debounceTimer!.Change(500, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a timer thread, and failures are only logged, so an unreadable file does not
        /// stop the service.
        /// </summary>
        private void OnDebounceTimerElapsed(object? state)
        {
            try
            {
                LoadXml();
                _logger.Log($"Config file reloaded due to detected change", UpdaterShared.Interfaces.Category.System, UpdaterShared.Interfaces.Priority.Normal);
                ConfigFileChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _logger.Log($"Error reloading config file after change: {ex.Message}", UpdaterShared.Interfaces.Category.Exception, UpdaterShared.Interfaces.Priority.Normal);
                _logger.LogException(ex);
            }
        }

        public string GetConfigValue(string strToFind)
        {
            try
            {
                // The workers and the api read at the same time: one document, loaded and read by one at a time.
                lock (Doc)
                {
                    // Reloading on each call means the value reflects the file at call time. If
                    // the file is missing, the load throws and the caller gets an empty string.
                    LoadXml();

                    var node = Doc.SelectSingleNode(strToFind);
                    // For a node such as <Server>host</Server>, this returns the text "host"; a
                    // node with no children returns empty.
                    if (node?.FirstChild != null)
                    {
                        return node.FirstChild.Value!;
                    }

                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                _logger.Log($"Error reading config value for XPath '{strToFind}'", UpdaterShared.Interfaces.Category.Internet, UpdaterShared.Interfaces.Priority.Normal);
                _logger.LogException(ex);
                return string.Empty;
            }
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls harmless.
            if (!_disposed)
            {
                _watcher?.Dispose();
                _debounceTimer?.Dispose();
                _disposed = true;
            }
        }
    }
}
