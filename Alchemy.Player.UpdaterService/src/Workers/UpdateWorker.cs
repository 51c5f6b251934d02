using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterService.Hubs;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Util;
using Alchemy.SignalRAuthentication;
using Microsoft.AspNetCore.SignalR;

namespace Alchemy.Player.UpdaterService.Workers;

/// <summary>
/// UpdateWorker - Background service that periodically checks for Player updates.
///
/// When the host offers a newer Player than the installed one, it tells every connected Player
/// through SignalR ("UpdateAvailable", an authenticated UpdateStatus); the Player then asks for
/// the download (POST api/v1/update/download).
/// </summary>
public class UpdateWorker : BackgroundService
{
    private static readonly TimeSpan FirstCheckDelay = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(1);

    private readonly ICustomLogger _logger;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHubContext<UpdateNotificationHub> _hubContext;
    private readonly SignalRAuthenticationHelper _authHelper;
    private readonly IHostApplicationLifetime _lifetime;

    public UpdateWorker(
        ICustomLogger logger,
        IServiceScopeFactory scopeFactory,
        IHubContext<UpdateNotificationHub> hubContext,
        IHostApplicationLifetime lifetime)
    {
        _logger = logger;
        _scopeFactory = scopeFactory;
        _hubContext = hubContext;
        _lifetime = lifetime;
        _authHelper = new SignalRAuthenticationHelper(new SignalRLoggerAdapter(_logger));
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.Log("UpdateWorker.ExecuteAsync starting", Category.Application, Priority.Important);
        // The first check counts from the moment the hub listens, so the Players have time to connect.
        var started = new TaskCompletionSource();
        using (_lifetime.ApplicationStarted.Register(() => started.TrySetResult()))
            await started.Task.WaitAsync(stoppingToken);
        await Task.Delay(FirstCheckDelay, stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var status = await scope.ServiceProvider.GetRequiredService<IUpdateStatusService>().GetStatusAsync();

                if (status.UpdateAvailable)
                {
                    _logger.Log($"Player update {status.AvailableVersion} available. Notifying Players via SignalR...", Category.Application, Priority.Important);
                    await _hubContext.Clients.All.SendAsync("UpdateAvailable", _authHelper.CreateAuthenticatedMessage(status), stoppingToken);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogException(ex);
                _logger.Log($"UpdateWorker error: {ex.Message}", Category.Exception, Priority.Important);
            }

            await Task.Delay(CheckInterval, stoppingToken);
        }
    }
}
