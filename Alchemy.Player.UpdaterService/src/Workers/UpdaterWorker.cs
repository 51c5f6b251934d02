using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;

namespace Alchemy.Player.UpdaterService.Workers;

/// <summary>
/// UpdaterWorker - Background service that keeps the release notes of an available Player update.
///
/// When the host offers a newer Player, it downloads WhatsNew.xml into the pending Player update
/// folder, where the Player reads it when it shows the update; installing removes it again.
/// </summary>
public class UpdaterWorker : BackgroundService
{
    private static readonly TimeSpan FirstCheckDelay = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(1);

    private static readonly string PendingPlayerPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "Alchemy Systems", "Quatetro", "_Updates", "Pending", "Player");

    private readonly ICustomLogger _logger;
    private readonly IServiceScopeFactory _scopeFactory;

    public UpdaterWorker(ICustomLogger logger, IServiceScopeFactory scopeFactory)
    {
        _logger = logger;
        _scopeFactory = scopeFactory;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.Log("UpdaterWorker.ExecuteAsync starting", Category.Application, Priority.Important);
        await Task.Delay(FirstCheckDelay, stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var status = await scope.ServiceProvider.GetRequiredService<IUpdateStatusService>().GetStatusAsync();

                if (status.UpdateAvailable)
                {
                    _logger.Log($"Player update {status.AvailableVersion} available. Downloading its WhatsNew.xml...", Category.Application, Priority.Important);
                    await scope.ServiceProvider.GetRequiredService<IInstallerService>().DownloadWhatsNewAsync(PendingPlayerPath);
                }
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogException(ex);
                _logger.Log($"UpdaterWorker error: {ex.Message}", Category.Exception, Priority.Important);
            }

            await Task.Delay(CheckInterval, stoppingToken);
        }
    }
}
