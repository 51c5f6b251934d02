/*
 * Runs the content player download on a BackgroundWorker so the calling thread is not blocked,
 * then logs how the download ended. Execute starts the worker, DoWork calls the downloader on a
 * pool thread, and the completion handler logs a cancellation, an error or a success.
 * IsContentPlayerDownloading and CancelDownload act on that same worker instance.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Kiosk.Commands
{
    public class DownloadContentPlayerCommand : IDownloadContentPlayerCommand, ICommand
    {
        readonly IContainerProvider _containerProvider;
        readonly IDownloadContentPlayer _downloadContentPlayer;
        readonly ICustomLogger _customLogger;

        private BackgroundWorker contentPlayerWorker;

        public DownloadContentPlayerCommand(
            IContainerProvider containerProvider,
            IDownloadContentPlayer downloadContentPlayer,
            ICustomLogger customLogger)
        {
            _containerProvider = containerProvider;
            _downloadContentPlayer = downloadContentPlayer;
            _customLogger = customLogger;

            // One worker is created per command and reused for every run, so its busy state is
            // what prevents overlapping downloads.
            contentPlayerWorker = new BackgroundWorker();
            contentPlayerWorker.WorkerReportsProgress = true;
            contentPlayerWorker.WorkerSupportsCancellation = true;

            contentPlayerWorker.DoWork += contentPlayerWorker_DoWork;
            contentPlayerWorker.RunWorkerCompleted += contentPlayerWorker_RunWorkerCompleted;
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public void Execute(object? parameter)
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is running, so a
            // second Execute during a download is ignored instead.
            if (!contentPlayerWorker.IsBusy)
            {
                contentPlayerWorker.RunWorkerAsync();
            }
        }

        public bool IsContentPlayerDownloading()
        {
            return contentPlayerWorker.IsBusy;
        }

        public void CancelDownload()
        {
            contentPlayerWorker.CancelAsync();
        }

        #region Background Worker
        private void contentPlayerWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // CancellationPending is read once, before the download call, so a CancelDownload that
            // arrives after this point does not set e.Cancel.
            if (contentPlayerWorker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            _downloadContentPlayer.GetContentPlayer();
        }

        private void contentPlayerWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _customLogger.Log("Content Player download was cancelled", Category.Information, Priority.Medium);
                return;
            }

            // An exception thrown by GetContentPlayer arrives here as e.Error rather than
            // propagating to the caller.
            if (e.Error != null)
            {
                _customLogger.Log("Error occured when downloading content player" + e.Error.Message, Category.Exception, Priority.High);
                return;
            }

            _customLogger.Log("Content Player download completed successfully.", Category.Information, Priority.Medium);
        }

        #endregion
    }
}
