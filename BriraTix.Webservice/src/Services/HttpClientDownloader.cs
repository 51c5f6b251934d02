using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BriraTix.Webservice.Events;

namespace BriraTix.Webservice.Services
{
    /// <summary>
    /// Downloads one file at a time over HTTP into a local path. Progress and completion are raised
    /// from the download's own thread; completion carries the error or the cancellation.
    /// </summary>
    public class HttpClientDownloader
    {
        private CancellationTokenSource _cancellation;

        public event EventHandler<DownloadCompletedEvent> DownloadCompleted;
        public event EventHandler<DownloadProgressChangedEvent> DownloadProgressChanged;

        /// <summary>
        /// Used for the next download; null goes direct.
        /// </summary>
        public IWebProxy Proxy { get; set; }

        public bool IsBusy { get; private set; }

        /// <summary>
        /// Starts the download and returns at once; the file is written as it arrives and a
        /// partial file is deleted when the download fails or is cancelled.
        /// </summary>
        public void DownloadFileAsync(Uri address, string fileName)
        {
            if (IsBusy)
            {
                throw new InvalidOperationException("A download is already in progress.");
            }

            IsBusy = true;
            _cancellation = new CancellationTokenSource();
            var token = _cancellation.Token;
            var proxy = Proxy;
            Task.Run(() => Download(address, fileName, proxy, token));
        }

        /// <summary>
        /// Only signals the running download; completion follows with Cancelled set.
        /// </summary>
        public void CancelDownload()
        {
            _cancellation?.Cancel();
        }

        private async Task Download(Uri address, string fileName, IWebProxy proxy, CancellationToken token)
        {
            Exception error = null;
            var cancelled = false;
            try
            {
                using var handler = new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null };
                using var client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
                using var response = await client.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, token);
                response.EnsureSuccessStatusCode();

                var total = response.Content.Headers.ContentLength ?? -1;
                using (var source = await response.Content.ReadAsStreamAsync(token))
                using (var target = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    var buffer = new byte[81920];
                    long received = 0;
                    var lastPercent = -1;
                    int read;
                    while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                    {
                        await target.WriteAsync(buffer, 0, read, token);
                        received += read;
                        var percent = total > 0 ? (int)(received * 100 / total) : 0;
                        if (percent != lastPercent)
                        {
                            lastPercent = percent;
                            DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEvent(percent, received, total));
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                cancelled = true;
            }
            catch (Exception ex)
            {
                error = ex;
            }

            if ((cancelled || error != null) && File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (IOException)
                {
                }
            }

            IsBusy = false;
            DownloadCompleted?.Invoke(this, new DownloadCompletedEvent(error, cancelled));
        }
    }
}
