/*
 * Downloads one remote file at a time to a local path and reports its progress, completion or
 * failure through events. DownloadFile clears the shared static download manager, adds a new
 * Downloader and starts a one-shot 250 ms timer. On each tick, objTimer_Elapsed reads the
 * downloader's Progress and LastError. It then either re-arms the timer or disposes it and raises
 * ProgressChanged, FileDownloadCompleted or ErrorReceived. RemoveAllDownloads empties the manager
 * and deletes partial files, and OnFileDownloadCompleted calls it before notifying subscribers.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using BriraTix.Core.Interface;
using MyDownloader.Core;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.Webservice.Model
{
    /// <summary>
    /// Polls a single active download with a timer instead of relying on download-manager
    /// callbacks.
    /// </summary>
    public class WebserviceDownloadFiles : IWebserviceDownloadFiles
    {
        private readonly ICustomLogger _customLogger;
        private readonly IQuatetroConfig _sisConfig;
        private ISimpleSoap _ws;
        private IRegionManager _regionManager;
        /// <summary>
        /// Static, so every instance shares one manager, and DownloadFile or RemoveAllDownloads on
        /// any instance also clears downloads started by another instance.
        /// </summary>
        private readonly static DownloadManager _downloaderMgr = new DownloadManager();
        private IQuatetroUpdatesViewModel _quatetroViewModel;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Counts timer ticks for the current download and is reset by DownloadFile; it only
        /// prefixes the progress log line.
        /// </summary>
        private int _progressCount;
        private Downloader _downloader;
        /// <summary>
        /// One-shot timer that the callback re-arms with Change while the download is still
        /// running.
        /// </summary>
        private Timer _objTimer;
        public static DownloadManager DownloaderMgr
        {
            get
            {
                return _downloaderMgr;
            }
        }

        /// <summary>
        /// Pulls the logger, the config and the SOAP client registered under the name "WS" from the
        /// container.
        /// </summary>
        public WebserviceDownloadFiles(IContainerProvider containerProvider, IRegionManager rvr, IQuatetroUpdatesViewModel vm)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
            _sisConfig = _containerProvider.Resolve<IQuatetroConfig>(); 
            currentDownloadProgress = 0;
            _ws = _containerProvider.Resolve<ISimpleSoap>("WS");
        }

        /// <summary>
        /// Starts a download and returns at once; the outcome arrives later through the events. Any
        /// exception during setup is only logged, so no timer starts and no event is raised.
        /// </summary>
        public void DownloadFile(string filePathURL, string LocalFilePath)
        {
            try
            {
                currentDownloadProgress = 0;
                _progressCount = 0;
                if (String.IsNullOrEmpty(_sisConfig.getConfigValue("//webservices//cmd_download_bandwidth")) == false)
                {
                    Convert.ToDouble(_sisConfig.getConfigValue("//webservices//cmd_download_bandwidth"));
                }
                bool bandWidthEnable = (_sisConfig.getConfigValue("//webservices//bandwidth_enabled").ToLower() == "yes");
                ResourceLocation _remoteFile = new ResourceLocation() { URL = filePathURL };
                _remoteFile.BindProtocolProviderType();


                _downloader = new Downloader(_remoteFile, null, LocalFilePath, 10);

                // clear all existing downloads. Do Not download simultaneously
                while (DownloaderMgr.Downloads.Count > 0)
                    DownloaderMgr.RemoveDownload(0);

                // Because the manager was just emptied, the new download is its only entry, which
                // RemoveAllDownloads and IsDownloadInProgress depend on.
                DownloaderMgr.Add(_downloader, true);

                // A period of Timeout.Infinite makes the timer fire once after 250 ms, and each
                // tick re-arms it only after its own work is done, so ticks never overlap.
                _objTimer = new Timer(objTimer_Elapsed, null, 250, Timeout.Infinite);
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Removes entries from index 0 until the manager is empty, and deletes the local file of
        /// any download below 100% so that no partial file is left behind. An exception stops the
        /// loop and is only logged, which can leave some entries in place.
        /// </summary>
        public void RemoveAllDownloads()
        {
            try
            {
                while (DownloaderMgr.Downloads.Count > 0)
                {
                    Downloader download = DownloaderMgr.Downloads[0];
                    DownloaderMgr.RemoveDownload(0);
                    // if file download is not complete, remove the file from disk
                    if (download.Progress < 100 && File.Exists(download.LocalFile))
                        File.Delete(download.LocalFile);
                }
            }
            catch (System.Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Stays true for a finished download until it is removed, which OnFileDownloadCompleted
        /// does only when a handler is attached.
        /// </summary>
        public bool IsDownloadInProgress()
        {
            return (DownloaderMgr.Downloads.Count > 0);
        }

        /// <summary>
        /// Runs on a thread-pool thread, so subscribers are notified off the UI thread. Errors are
        /// checked before progress: a set LastError always disposes the timer and raises
        /// ErrorReceived, even if Progress has reached 100. Otherwise the tick re-arms for a
        /// partial download, finishes at exactly 100, or keeps waiting while Progress is still 0.
        /// </summary>
        private void objTimer_Elapsed(object sender)
        {
            bool createTimer = true;
            try
            {
                _progressCount++;

                if (_downloader != null && _downloader.Progress > 0.0)
                {
                    _customLogger.Log("Content Files Rate of Download:" + _downloader.Rate.ToString(), Category.Info, Priority.High);
                    // The format keeps at most two decimals, so a Progress of 33.333 logs as
                    // "33.33%" and 50 logs as "50%".
                    _customLogger.Log(_progressCount.ToString() + "Quatetro Update.xml Progress:" + String.Format("{0:0.##}%", _downloader.Progress), Category.Info, Priority.High);
                }

                if (_downloader != null && _downloader.LastError != null && _downloader.LastError is WebException)
                {
                    FtpWebResponse _ftpResponse = (_downloader.LastError as WebException).Response as System.Net.FtpWebResponse;
                    if (_ftpResponse != null)
                    {
                        // A missing FTP file only raises ErrorReceived, while every other FTP
                        // status is also logged as an exception.
                        if (_ftpResponse.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                        {
                            if (_objTimer != null)
                            {
                                createTimer = false;
                                _objTimer.Dispose();
                            }
                            OnErrorReceived(_downloader.LastError.Message);
                        }
                        else
                        {
                            if (_objTimer != null)
                            {
                                createTimer = false;
                                _objTimer.Dispose();
                            }
                            _customLogger.LogException(_downloader.LastError);
                            OnErrorReceived(_downloader.LastError.Message);
                        }
                    }
                    else
                    {
                        HttpWebResponse _httpResponse = (_downloader.LastError as System.Net.WebException).Response as System.Net.HttpWebResponse;

                        if (_httpResponse != null)
                        {
                            // Both HTTP branches stop the timer and raise the error without
                            // logging the exception.
                            if (_httpResponse.StatusCode == HttpStatusCode.NotFound)
                            {
                                if (_objTimer != null)
                                {
                                    createTimer = false;
                                    _objTimer.Dispose();
                                }
                                OnErrorReceived(_downloader.LastError.Message);
                            }
                            else
                            {
                                if (_objTimer != null)
                                {
                                    createTimer = false;
                                    _objTimer.Dispose();
                                }
                                OnErrorReceived(_downloader.LastError.Message);
                            }
                        }
                        else
                        {
                            // This is a WebException with no FTP or HTTP response object attached.
                            if (_objTimer != null)
                            {
                                createTimer = false;
                                _objTimer.Dispose();
                            }
                            _customLogger.LogException(_downloader.LastError);
                            OnErrorReceived(_downloader.LastError.Message);
                        }
                    }
                }
                else
                {
                    // This is a non-web error, which is logged and reported.
                    if (_downloader != null && _downloader.LastError != null)
                    {
                        if (_objTimer != null)
                        {
                            createTimer = false;
                            _objTimer.Dispose();
                        }
                        _customLogger.LogException(_downloader.LastError);
                        OnErrorReceived(_downloader.LastError.Message);
                    }
                    //Check for progress updates
                    else if (_downloader != null && _downloader.Progress > 0.0 && _downloader.Progress < 100.0)
                    {
                        // Fires only when progress has grown, so repeated ticks at the same
                        // percentage raise no events.
                        if (currentDownloadProgress < _downloader.Progress)
                        {
                            currentDownloadProgress = _downloader.Progress;
                            OnProgressChanged();
                        }
                        if (_objTimer != null) _objTimer.Change(250, Timeout.Infinite);
                    }
                    else if (_downloader != null && _downloader.Progress > 0.0 && _downloader.Progress == 100.0 && _objTimer != null)
                    {
                        //Download complete. Close the timer
                        createTimer = false;
                        // Progress must be exactly 100.0 here; a value of 100 reached together
                        // with an error is handled by the error branch above.
                        _objTimer.Dispose();
                        if (currentDownloadProgress < _downloader.Progress)
                        {
                            currentDownloadProgress = _downloader.Progress;
                            OnProgressChanged();
                        }

                        // The final ProgressChanged is raised before completion, so listeners see
                        // 100% first.
                        OnFileDownloadCompleted();
                    }
                    else if (_objTimer != null && createTimer == true)
                    {
                        // Progress is still 0 and there is no error, so keep polling every 250 ms.
                        _objTimer.Change(250, Timeout.Infinite);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure inside a tick ends polling for good. ErrorReceived is raised only if
                // the downloader recorded its own error, so an exception thrown by this code alone
                // produces just a log entry.
                _customLogger.LogException(ex);
                if (_objTimer != null)
                {
                    createTimer = false;
                    _objTimer.Dispose();
                }
                if (_downloader != null && _downloader.LastError != null)
                    OnErrorReceived(_downloader.LastError.Message);
            }
        }

        /// <summary>
        /// With no subscribers it returns at once and leaves the finished download in the manager.
        /// </summary>
        public virtual void OnFileDownloadCompleted()
        {
            var handler = FileDownloadCompleted;
            if (handler == null) return;
            RemoveAllDownloads();
            handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes the downloads, then raises completion, which removes them again when a handler
        /// exists; the second pass finds the manager empty.
        /// </summary>
        private void DownloadCompleted()
        {
            RemoveAllDownloads();
            this.OnFileDownloadCompleted();
        }
        public event EventHandler FileDownloadCompleted;
        public event EventHandler ErrorReceived;
        /// <summary>
        /// Highest progress reported for the current download, from 0 to 100, reset by
        /// DownloadFile.
        /// </summary>
        public double currentDownloadProgress { get; set; }
        public event EventHandler ProgressChanged;

        /// <summary>
        /// The sender passed to handlers is the error message string, not this object.
        /// </summary>
        public virtual void OnErrorReceived(string strRemoteUrl)
        {
            if (ErrorReceived != null)
            {
                ErrorReceived(strRemoteUrl, EventArgs.Empty);
            }
        }

        public virtual void OnProgressChanged()
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this, EventArgs.Empty);
            }
        }
    }
}
