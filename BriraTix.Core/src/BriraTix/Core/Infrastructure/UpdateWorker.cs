using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BriraTix.Core.Interface;
using BriraTix.Core.Service;

namespace BriraTix.Core.Infrastructure
{
    /// <summary>
    /// Fetches one update payload: the files of FileList, served under baseUrl/UrlPath/, are
    /// downloaded into the pending folder (PENDING_PATH\UrlPath), where the version service also
    /// looks for a pending version, and then checked with IsValid.
    /// </summary>
    public abstract class UpdateWorker : IUpdateWorker
    {
        protected readonly ICustomLogger _customLogger;
        protected readonly IDownloadService _downloadSvc;
        protected readonly IVersionService _versionSvc;

        protected UpdateWorker(ICustomLogger customLogger, IDownloadService downloadSvc, IVersionService versionSvc)
        {
            _customLogger = customLogger;
            _downloadSvc = downloadSvc;
            _versionSvc = versionSvc;
        }

        protected abstract string[] FileList { get; }

        protected abstract string UrlPath { get; }

        /// <summary>
        /// Checks the downloaded payload, for example against its md5 file.
        /// </summary>
        protected abstract bool IsValid();

        protected string GetFilePath(string fileName)
        {
            return Path.Combine(DownloadService.PENDING_PATH, UrlPath, fileName);
        }

        public Task<bool> IsUpdateAvailable(string baseUrl, CancellationToken cancelToken)
        {
            return _versionSvc.IsLaterVersionAvailable(baseUrl, cancelToken);
        }

        public async Task<bool> Download(string baseUrl, CancellationToken cancelToken)
        {
            foreach (var fileName in FileList)
            {
                var url = $"{baseUrl.TrimEnd('/')}/{UrlPath}/{fileName}";
                if (!await _downloadSvc.DownloadFileAsync(url, GetFilePath(fileName), cancelToken))
                {
                    _customLogger.Log($"Update download failed: {url}", Category.Warn, Priority.High, GetType());
                    return false;
                }
            }

            if (!IsValid())
            {
                _customLogger.Log($"Downloaded {UrlPath} update is not valid", Category.Warn, Priority.High, GetType());
                return false;
            }

            return true;
        }
    }
}
