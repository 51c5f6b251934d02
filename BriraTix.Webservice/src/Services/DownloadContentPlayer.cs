/*
 * Compares the content player version on the update host with the one recorded in the settings.
 * When they differ, it downloads the package into a fresh temp folder, checks its md5, extracts it
 * beside the settings file and records the new version. Every early exit returns the previously
 * recorded version, so callers see a new value only after a successful install. A given background
 * worker gets one status message at progress 3 on install or failure, and none when nothing needed
 * doing. DownloadingPlayerEvent brackets the download with true and then false, and the finally
 * block removes the temp folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using Prism.Events;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Keeps the content player (the course player in COURSEPLAYER beside the settings file) at the
    /// server's version. The files sit on the update host next to the player's own updates, as the
    /// Blackbox ones do: &lt;base&gt;/ContentPlayer/Version.txt, ContentPlayer.zip and its .md5,
    /// the base being the update host that IUpdateMetadataService gives (the PLAYER_AUTO_UPDATE_URL
    /// tunable without its "/Player" end, https only).
    /// </summary>
    public class DownloadContentPlayer : IDownloadContentPlayer
    {
        private const string UrlPath = "ContentPlayer";
        private const string VersionFileName = "Version.txt";
        private const string ZipFileName = "ContentPlayer.zip";
        private const string Md5FileName = "ContentPlayer.zip.md5";
        private const string ContentPlayerFolder = "COURSEPLAYER";
        private const string VersionSetting = "//training_module//course_player_version";
        /// <summary>
        /// One client is shared by every instance, and the long timeout leaves room for a large
        /// package.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(30) };
        private readonly IUpdateMetadataService _updateMetadataService;
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly IMessages _messages;
        private readonly IUnCompressContentPlayer _unCompressContentPlayer;
        private readonly IEventAggregator _eventAggregator;

        public DownloadContentPlayer(IUpdateMetadataService updateMetadataService, ICustomLogger customLogger, IQuatetroConfig quatetroConfig,
            IMessages messages, IUnCompressContentPlayer unCompressContentPlayer, IEventAggregator eventAggregator)
        {
            _updateMetadataService = updateMetadataService;
            _customLogger = customLogger;
            _quatetroConfig = quatetroConfig;
            _messages = messages;
            _unCompressContentPlayer = unCompressContentPlayer;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Passes a null worker, so the null-conditional calls below report no progress.
        /// </summary>
        public string GetContentPlayer()
        {
            BackgroundWorker noWorker = null;
            return GetContentPlayer(ref noWorker);
        }

        /// <summary>
        /// Returns the content player version installed afterwards ("" when none is known). A
        /// package whose md5 does not match is not installed.
        /// </summary>
        public string GetContentPlayer(ref BackgroundWorker backgroundWorker)
        {
            // A missing setting counts as "", so any non-empty server version differs from it and
            // triggers a download.
            var installed = _quatetroConfig.getConfigValue(VersionSetting) ?? "";
            string tempFolder = null;
            var downloading = false;
            try
            {
                var updateHost = _updateMetadataService.GetBaseUrl();
                if (updateHost == null)
                {
                    _customLogger.Log("Content Player: no https update host from the server", Category.Info, Priority.Medium);
                    return installed;
                }

                var baseUrl = updateHost.TrimEnd('/') + "/" + UrlPath + "/";
                var version = Client.GetStringAsync(baseUrl + VersionFileName).GetAwaiter().GetResult().Trim();
                // Only the server's text is trimmed, and case is ignored. For example, "1.2A" on
                // the server matches "1.2a" in the settings, and no download runs.
                if (version.Length == 0 || string.Equals(version, installed, StringComparison.OrdinalIgnoreCase))
                {
                    return installed;
                }

                _customLogger.Log($"Content Player: downloading {version} (installed: {installed})", Category.Info, Priority.High);
                // Set before publishing true, so the finally block publishes false to match it
                // even when a later step throws.
                downloading = true;
                _eventAggregator.GetEvent<DownloadingPlayerEvent>().Publish(true);
                // A new Guid gives each call its own folder, so a leftover folder from an earlier
                // run is never reused.
                tempFolder = Path.Combine(Path.GetTempPath(), "AlchemyContentPlayer" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(tempFolder);
                var zip = Path.Combine(tempFolder, ZipFileName);
                // ResponseHeadersRead streams the body to the file instead of buffering it in
                // memory. A non-success status throws into the catch, which reports
                // DownloadFailed.
                using (var response = Client.GetAsync(baseUrl + ZipFileName, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    using var target = File.Create(zip);
                    response.Content.ReadAsStream().CopyTo(target);
                }

                var expectedMd5 = Client.GetStringAsync(baseUrl + Md5FileName).GetAwaiter().GetResult().Trim();
                string actualMd5;
                using (var stream = File.OpenRead(zip))
                {
                    // Convert.ToHexString yields upper-case hex, so the case-insensitive
                    // comparison below also accepts a lower-case md5 file.
                    actualMd5 = Convert.ToHexString(MD5.HashData(stream));
                }

                if (!string.Equals(expectedMd5, actualMd5, StringComparison.OrdinalIgnoreCase))
                {
                    _customLogger.Log($"Content Player: {ZipFileName} md5 {actualMd5} does not match {expectedMd5}", Category.Exception, Priority.High);
                    backgroundWorker?.ReportProgress(3, _messages.getMessage("DownloadFailed"));
                    return installed;
                }

                // The target sits next to the settings file. For example, C:\d\s.xml gives
                // C:\d\COURSEPLAYER.
                var contentPlayerPath = Path.Combine(Path.GetDirectoryName(_quatetroConfig.xmlFileName), ContentPlayerFolder);
                if (!_unCompressContentPlayer.Extract(zip, contentPlayerPath))
                {
                    backgroundWorker?.ReportProgress(3, _messages.getMessage("DownloadFailed"));
                    return installed;
                }

                // The version is written only after a successful extraction, so a failed install
                // is retried on the next call.
                _quatetroConfig.UpdateConfigValue(VersionSetting, version);
                // Without versions the listeners read them from the settings again.
                _eventAggregator.GetEvent<UpdateCoursePlayerParserVersionEvent>().Publish(null);
                backgroundWorker?.ReportProgress(3, _messages.getMessage("StatusOK"));
                return version;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
                backgroundWorker?.ReportProgress(3, _messages.getMessage("DownloadFailed"));
                return installed;
            }
            finally
            {
                if (downloading)
                {
                    _eventAggregator.GetEvent<DownloadingPlayerEvent>().Publish(false);
                }

                if (tempFolder != null && Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                }
            }
        }
    }
}
