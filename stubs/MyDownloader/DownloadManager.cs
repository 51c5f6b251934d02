// Small working replacement for the MyDownloader.Core download library (not served here), with the
// members the webservice module calls: a manager holding downloads, each downloading one URL to a
// local file over HTTP in the background (HttpClient), with its progress, rate and last error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MyDownloader.Core
{
    /// <summary>Where a file is downloaded from.</summary>
    public class ResourceLocation
    {
        public string URL { get; set; }

        /// <summary>Checks that the URL is one this downloader can fetch (http or https).</summary>
        public void BindProtocolProviderType()
        {
            var uri = new Uri(URL);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                throw new NotSupportedException("No protocol provider for " + uri.Scheme);
            }
        }
    }

    /// <summary>
    /// One download of a resource into LocalFile. The mirrors and the segment count are accepted
    /// and not used: the file comes in one stream.
    /// </summary>
    public class Downloader
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly ResourceLocation _location;
        private CancellationTokenSource _cancel;

        public Downloader(ResourceLocation rl, ResourceLocation[] mirrors, string localFile, int segmentCount)
        {
            _location = rl;
            LocalFile = localFile;
        }

        public string LocalFile { get; }

        /// <summary>Percent done, 0 to 100; 100 once the whole file is written.</summary>
        public double Progress { get; private set; }

        /// <summary>Bytes per second since the download started.</summary>
        public double Rate { get; private set; }

        /// <summary>The failure that ended the download; a WebException for an HTTP error.</summary>
        public Exception LastError { get; private set; }

        internal void Start()
        {
            _cancel = new CancellationTokenSource();
            var token = _cancel.Token;
            Task.Run(() => Download(token));
        }

        internal void Stop()
        {
            _cancel?.Cancel();
        }

        private async Task Download(CancellationToken token)
        {
            var started = DateTime.Now;
            try
            {
                using var response = await Client.GetAsync(_location.URL, HttpCompletionOption.ResponseHeadersRead, token);
                if (!response.IsSuccessStatusCode)
                {
                    throw new WebException($"The remote server returned an error: ({(int)response.StatusCode}) {response.ReasonPhrase}.", WebExceptionStatus.ProtocolError);
                }

                var total = response.Content.Headers.ContentLength ?? -1;
                using var source = await response.Content.ReadAsStreamAsync(token);
                using var target = new FileStream(LocalFile, FileMode.Create, FileAccess.Write);
                var buffer = new byte[81920];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read, token);
                    received += read;
                    var seconds = (DateTime.Now - started).TotalSeconds;
                    Rate = seconds > 0 ? received / seconds : received;
                    if (total > 0 && received < total)
                    {
                        Progress = received * 100.0 / total;
                    }
                }

                Progress = 100;
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                LastError = ex;
            }
        }
    }

    /// <summary>Holds the downloads; adding one with autoStart starts it, removing one stops it.</summary>
    public class DownloadManager
    {
        private readonly List<Downloader> _downloads = new List<Downloader>();

        public IList<Downloader> Downloads => _downloads;

        public void Add(Downloader d, bool autoStart)
        {
            lock (_downloads)
            {
                _downloads.Add(d);
            }

            if (autoStart)
            {
                d.Start();
            }
        }

        public void RemoveDownload(int index)
        {
            Downloader removed;
            lock (_downloads)
            {
                removed = _downloads[index];
                _downloads.RemoveAt(index);
            }

            removed.Stop();
        }
    }
}
