/*
 * Runs a periodic loop that, when enabled, checks an update feed, downloads and validates a
 * package, unpacks it, broadcasts an authenticated SignalR message to every connected client and
 * then cleans up. The worker is a singleton hosted service while IBlackBoxUpdateService is scoped,
 * so each check opens its own DI scope and disposes it on return. The enabled flag and interval
 * are read once in the constructor, while the feed URL is read again on every check. The shared
 * secret is probed once at construction; a failure is logged but does not stop the worker. A
 * failed cycle waits five minutes instead of the full interval before retrying.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterService.Hubs;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Util;
using Alchemy.SignalRAuthentication;
using Microsoft.AspNetCore.SignalR;

namespace Alchemy.Player.UpdaterService.Workers;

/// <summary>
/// BlackboxUpdateWorker - Background service that periodically checks for Blackbox updates.
/// 
/// This worker:
/// 1. Monitors for available Blackbox updates from AlchemyFileHost
/// 2. Downloads updates when available
/// 3. Notifies the Player when updates are ready via SignalR
/// 
/// Configuration:
/// - BLACKBOX_AUTO_UPDATE_INSTALLER_URL: URL to the Blackbox update feed
/// - BlackboxUpdateCheckIntervalHours: How often to check (default: 24 hours)
/// - BlackboxUpdateEnabled: Enable/disable automatic updates
/// </summary>
public class BlackboxUpdateWorker : BackgroundService
{
    private readonly ICustomLogger _logger;
    private readonly IConfiguration _configuration;
    /// <summary>
    /// Needed because the update service is scoped while this worker lives for the whole host.
    /// </summary>
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHubContext<UpdateNotificationHub> _hubContext;
    /// <summary>
    /// Built once; this one helper signs every notification the worker sends.
    /// </summary>
    private readonly SignalRAuthenticationHelper _authHelper;
    /// <summary>
    /// Fixed at construction; for example, a configured value of 6 gives six hours between
    /// successful checks.
    /// </summary>
    private readonly TimeSpan _checkInterval;
    private readonly bool _isEnabled;
    
    // Configuration keys
    private const string UpdateBaseUrlKey = "BLACKBOX_AUTO_UPDATE_INSTALLER_URL";
    /// <summary>
    /// Both keys are read only in the constructor, so changing them needs a restart.
    /// </summary>
    private const string CheckIntervalKey = "BlackboxUpdateCheckIntervalHours";
    private const string EnabledKey = "BlackboxUpdateEnabled";

    public BlackboxUpdateWorker(
        ICustomLogger logger, 
        IConfiguration config, 
        IServiceScopeFactory scopeFactory,
        IHubContext<UpdateNotificationHub> hubContext)
    {
        _logger = logger;
        _configuration = config;
        _scopeFactory = scopeFactory;
        _hubContext = hubContext;
        
        // Initialize authentication helper
        var signalRLogger = new SignalRLoggerAdapter(_logger);
        _authHelper = new SignalRAuthenticationHelper(signalRLogger);
        
        // Read configuration
        var intervalHours = _configuration.GetValue<int>(CheckIntervalKey, 24);
        // A missing key gives 24 hours. Only whole hours can be set, and 0 starts the next check
        // immediately after each successful cycle.
        _checkInterval = TimeSpan.FromHours(intervalHours);
        // Defaults to true, so the worker runs unless the key is set to false.
        _isEnabled = _configuration.GetValue<bool>(EnabledKey, true);
        
        _logger.Log("========================================", Category.Application, Priority.Important);
        _logger.Log("BlackboxUpdateWorker initialized", Category.Application, Priority.Important);
        _logger.Log($"Enabled: {_isEnabled}", Category.Application, Priority.Important);
        _logger.Log($"Check interval: {_checkInterval.TotalHours} hours", Category.Application, Priority.Important);
        _logger.Log("========================================", Category.Application, Priority.Important);
        
        // Validate shared secret
        try
        {
            // The return value is discarded; the call only checks that a secret can be obtained,
            // and the catch keeps construction and host start going if it cannot.
            _authHelper.GetSharedSecret();
            _logger.Log("SignalR authentication initialized successfully", Category.Application, Priority.Important);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            _logger.Log($"Failed to initialize SignalR authentication: {ex.Message}", Category.Exception, Priority.Important);
        }
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.Log("BlackboxUpdateWorker.ExecuteAsync starting", Category.Application, Priority.Important);

        // Returning ends only this worker; the other hosted services keep running.
        if (!_isEnabled)
        {
            _logger.Log("BlackboxUpdateWorker is DISABLED via configuration. Worker will not run.", Category.Warning, Priority.Important);
            return;
        }

        // Wait 30 seconds before first check (longer than normal update worker)
        _logger.Log("Waiting 30 seconds before first Blackbox update check...", Category.Application, Priority.Medium);
        // This wait is outside the loop's try, so a stop during it ends ExecuteAsync through the
        // cancellation exception instead of the logged break.
        await Task.Delay(TimeSpan.FromSeconds(30), stoppingToken);

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                _logger.Log("========================================", Category.Application, Priority.Medium);
                _logger.Log($"Blackbox Update Check - {DateTime.Now:yyyy-MM-dd HH:mm:ss}", Category.Application, Priority.Medium);
                _logger.Log("========================================", Category.Application, Priority.Medium);

                await CheckAndProcessUpdateAsync(stoppingToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation inside a check leaves the loop directly, skipping the five-minute
                // error wait.
                _logger.Log("BlackboxUpdateWorker cancelled (normal shutdown)", Category.Application, Priority.Medium);
                break;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                _logger.Log($"BlackboxUpdateWorker error: {ex.Message}", Category.Exception, Priority.Important);
                _logger.Log("Will retry in 5 minutes after error", Category.Application, Priority.Medium);
                // This wait also observes the token; a stop here throws out of the catch block, so
                // the completion log below is not written.
                await Task.Delay(TimeSpan.FromMinutes(5), stoppingToken);
                // Skips the regular interval, so after an error the next attempt comes five
                // minutes later whatever the configured interval.
                continue;
            }

            // Wait for configured interval before next check
            _logger.Log($"Next Blackbox update check in {_checkInterval.TotalHours} hours", Category.Application, Priority.Low);
            // A stop during this wait also throws out of ExecuteAsync rather than ending the loop
            // through its condition.
            await Task.Delay(_checkInterval, stoppingToken);
        }

        _logger.Log("BlackboxUpdateWorker.ExecuteAsync completed", Category.Application, Priority.Important);
    }

    public override Task StopAsync(CancellationToken cancellationToken)
    {
        _logger.Log("BlackboxUpdateWorker.StopAsync called", Category.Application, Priority.Important);
        return base.StopAsync(cancellationToken);
    }

    private async Task CheckAndProcessUpdateAsync(CancellationToken cancellationToken)
    {
        // Disposing the scope when the method returns also disposes the scoped update service and
        // its dependencies.
        using var scope = _scopeFactory.CreateScope();
        var updateService = scope.ServiceProvider.GetRequiredService<IBlackBoxUpdateService>();
        
        var baseUrl = _configuration.GetValue<string>(UpdateBaseUrlKey);
        
        // A missing or empty URL returns before IsReadyAsync, so even an update already downloaded
        // in an earlier cycle is not unpacked.
        if (string.IsNullOrEmpty(baseUrl))
        {
            _logger.Log($"{UpdateBaseUrlKey} not configured. Skipping Blackbox update check.", Category.Warning, Priority.Medium);
            return;
        }

        _logger.Log($"Checking for Blackbox updates from: {baseUrl}", Category.Application, Priority.Medium);

        // Check if update is ready
        var isReady = await updateService.IsReadyAsync(cancellationToken);
        
        // A package already ready from an earlier cycle is used directly. Otherwise the chain
        // runs: not ready, needed, downloaded and then ready leads to unpack; if the download
        // fails, isReady stays false and the no-update message is logged.
        if (!isReady)
        {
            // Check if update is needed
            var isNeeded = await updateService.IsNeededAsync(baseUrl, cancellationToken);
            
            if (isNeeded)
            {
                // Download the update
                var downloadSuccess = await updateService.DownloadAsync(baseUrl, cancellationToken);
                
                if (downloadSuccess)
                {
                    // Check if update is ready after download (validation)
                    isReady = await updateService.IsReadyAsync(cancellationToken);
                }
            }
        }

        // Reached with true either from the first readiness check or from the check that follows a
        // successful download.
        if (isReady)
        {
            _logger.Log($"Blackbox update is ready. Starting unpack process...", Category.Application, Priority.Important);
            
            // Unpack the update
            var unpackSuccess = updateService.Unpack();
            
            if (unpackSuccess)
            {
                // The notification is sent before cleanup. The notify method catches its own
                // errors, so cleanup still runs if the broadcast fails.
                _logger.Log($"Blackbox update unpacked successfully!", Category.Application, Priority.Important);
                
                // Notify the Player via SignalR
                await NotifyBlackboxUpdateReadyAsync();
                
                // Cleanup update files
                updateService.Cleanup();
                _logger.Log("Cleaned up update files", Category.Application, Priority.Medium);
            }
            else
            {
                // Cleanup is skipped on this path, so the downloaded files stay in place.
                _logger.Log("Failed to unpack Blackbox update", Category.Warning, Priority.Important);
            }
        }
        else
        {
            _logger.Log("No Blackbox update available or download/validation failed", Category.Application, Priority.Low);
        }
    }

    /// <summary>
    /// The base StartAsync starts ExecuteAsync, which runs in the background after its first await.
    /// </summary>
    public override Task StartAsync(CancellationToken cancellationToken)
    {
        _logger.Log("BlackboxUpdateWorker.StartAsync called", Category.Application, Priority.Important);
        return base.StartAsync(cancellationToken);
    }
    
    /// <summary>
    /// Notifies all connected Player clients that a Blackbox update is ready.
    /// </summary>
    private async Task NotifyBlackboxUpdateReadyAsync()
    {
        // Every error is caught here, so a failed broadcast never reaches the check loop's
        // five-minute retry path.
        try
        {
            // Create notification payload
            var payload = new
            {
                IsReady = true,
                Message = "Blackbox update has been installed successfully. Please restart the application.",
                Timestamp = DateTime.UtcNow
            };
            
            // The helper wraps the payload with the shared secret; if that fails, the catch below
            // logs it and no message is sent.
            var authenticatedMessage = _authHelper.CreateAuthenticatedMessage(payload);
            
            // Clients must register a handler named BlackboxUpdateReady to receive this broadcast.
            _logger.Log("Sending Blackbox update ready notification via SignalR...", Category.Application, Priority.Important);
            
            // Broadcast to all connected clients
            await _hubContext.Clients.All.SendAsync("BlackboxUpdateReady", authenticatedMessage);
            
            _logger.Log("Blackbox update ready notification sent successfully", Category.Application, Priority.Important);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            _logger.Log($"Failed to send Blackbox update notification: {ex.Message}", Category.Exception, Priority.Medium);
        }
    }
}
