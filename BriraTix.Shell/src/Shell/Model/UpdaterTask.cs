using BriraTix.Core.Events;
using BriraTix.Core.Interface;
using Prism.Events;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BriraTix.Shell.Model
{
    /// <summary>
    /// One pass over the update host in the background: a later Blackbox updater is downloaded and
    /// unpacked beside the updater the player launches on close, a later player's release notes are
    /// downloaded and UpdateAvailableEvent(true) tells the views. One task for the whole player.
    /// </summary>
    public class UpdaterTask : IUpdaterTask
    {
        private readonly IUpdateMetadataService _metadataService;
        private readonly IBlackboxUpdateWorker _blackboxWorker;
        private readonly IPlayerUpdateWorker _playerWorker;
        private readonly IEventAggregator _eventAggregator;
        private readonly IQuatetroConfig _quatetroConfig;
        private readonly ICustomLogger _customLogger;
        private CancellationTokenSource _cancel;
        private Task _task;

        public UpdaterTask(IUpdateMetadataService metadataService, IBlackboxUpdateWorker blackboxWorker, IPlayerUpdateWorker playerWorker,
            IEventAggregator eventAggregator, IQuatetroConfig quatetroConfig, ICustomLogger customLogger)
        {
            _metadataService = metadataService;
            _blackboxWorker = blackboxWorker;
            _playerWorker = playerWorker;
            _eventAggregator = eventAggregator;
            _quatetroConfig = quatetroConfig;
            _customLogger = customLogger;
        }

        public bool IsRunning => _task != null && !_task.IsCompleted;

        /// <summary>
        /// restart: the updater launched on close restarts the player when it is done. A pass already
        /// running goes on; otherwise a new pass starts.
        /// </summary>
        public void Start(bool restart)
        {
            _quatetroConfig.BlackboxWillTriggerRestart = restart;
            if (IsRunning)
            {
                return;
            }
            _cancel = new CancellationTokenSource();
            var token = _cancel.Token;
            _task = Task.Run(() => RunAsync(token), token);
        }

        /// <summary>
        /// Cancels the running pass and waits up to timeout milliseconds (-1: until it ends).
        /// </summary>
        public void Stop(int timeout)
        {
            if (!IsRunning)
            {
                return;
            }
            _cancel.Cancel();
            try
            {
                _task.Wait(timeout);
            }
            catch (AggregateException)
            {
                // cancelled
            }
        }

        private async Task RunAsync(CancellationToken token)
        {
            try
            {
                var baseUrl = _metadataService.GetBaseUrl();
                if (string.IsNullOrEmpty(baseUrl))
                {
                    _customLogger.Log("No update host is set; updates are not checked.", Category.Info, Priority.Low, GetType());
                    return;
                }

                if (await _blackboxWorker.IsUpdateAvailable(baseUrl, token) && await _blackboxWorker.Download(baseUrl, token))
                {
                    _blackboxWorker.Unpack();
                }

                if (await _playerWorker.IsUpdateAvailable(baseUrl, token) && await _playerWorker.Download(baseUrl, token))
                {
                    _eventAggregator.GetEvent<UpdateAvailableEvent>().Publish(true);
                }
            }
            catch (OperationCanceledException)
            {
                // stopped
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
