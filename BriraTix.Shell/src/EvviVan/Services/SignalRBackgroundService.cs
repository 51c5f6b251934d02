/*
 * Keeps a SignalR connection to a local update hub and, when an authenticated UpdateAvailable
 * message arrives, asks the local update API to download the package and announces it through
 * Prism's event aggregator. Each message passes from the hub handler through HMAC validation by
 * the authentication helper and a null-payload check to the download step, which is gated so only
 * one download runs at a time. A download counts as done once the zip file the API writes next to
 * the requested temp path appears, and only then is UpdateAvailableEvent published with true.
 * StartAsync, the Closed handler, StopAsync and DisposeAsync share the _stopRequested flag, which
 * decides whether a dropped connection is restarted.
 */
using System.IO;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using BriraTix.Core.Events;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Microsoft.AspNetCore.SignalR.Client;
using Prism.Events;
using Alchemy.SignalRAuthentication;

namespace BriraTix.EvviVan.Services;

public sealed class SignalRBackgroundService : ISignalRBackgroundService, IAsyncDisposable
{
    private readonly HubConnection _conn;
    private readonly IEventAggregator _eventAggregator;
    private readonly HttpClient _http;
    private readonly SignalRAuthenticationHelper _authHelper;
    /// <summary>
    /// An initial and maximum count of 1 makes this a non-blocking mutex, so an update message that
    /// arrives during a running download is dropped, not queued.
    /// </summary>
    private readonly SemaphoreSlim _downloadGate = new(1, 1);
    /// <summary>
    /// Read by the Closed handler on another thread; volatile so that a stop set by StopAsync or
    /// DisposeAsync is seen before the handler tries another restart.
    /// </summary>
    private volatile bool _stopRequested;
    private readonly ICustomLogger _logger;

    private const string HubUrl = "http://localhost:5005/hub/updates";
    private static readonly Uri ApiBase = new("http://localhost:5005/");
    private const string DownloadQuery = "api/v1/update/download";

    /// <summary>
    /// The API is asked to write to this .temp path, but TryDownloadAsync waits for the same name
    /// with a .zip extension, PlayerZip.zip.
    /// </summary>
    private static readonly string ZipTempPath = Path.Combine(
        @"C:\ProgramData\Alchemy Systems\Quatetro\_Updates\Pending",
        "Updater",
        "PlayerZip.temp");

    private const int SignalrReconnectTimeoutSeconds = 60;
    private const int HttpClientTimeoutMinutes = 10;

    // Payload property names are PascalCase (no attribute mapping!)
    public sealed class UpdateStatus
    {
        public bool UpdateAvailable { get; set; }
        public bool Downloaded { get; set; }
        public bool InstallRequested { get; set; }
        public DateTime LastChecked { get; set; }
        public Version? AvailableVersion { get; set; }
        public Version? CurrentVersion { get; set; }
    }

    public SignalRBackgroundService(IEventAggregator eventAggregator, ICustomLogger logger)
    {
        _eventAggregator = eventAggregator;
        _logger = logger;

        var authLogger = new SignalRLoggerAdapter(_logger);
        _authHelper = new SignalRAuthenticationHelper(authLogger);
        
        // The reconnect schedule tries at 0, 2, 10 and 30 s after a drop; once those four attempts
        // fail, the connection closes and the Closed handler below takes over with its own
        // retries.
        _conn = new HubConnectionBuilder()
            .WithUrl(HubUrl)
            .WithAutomaticReconnect(new[]
            {
                TimeSpan.Zero, TimeSpan.FromSeconds(2),
                TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30)
            })
            .Build();

        // The ten-minute timeout is what bounds the download POST, because the message handler
        // passes CancellationToken.None and nothing else can end it.
        _http = new HttpClient
        {
            BaseAddress = ApiBase,
            Timeout = TimeSpan.FromMinutes(HttpClientTimeoutMinutes)
        };

        _logger.Log("[SignalR] Registering handler for 'UpdateAvailable'", Category.Info, Priority.High);

        // Handler for authenticated SignalR message with UpdateStatus payload
        _conn.On<AuthenticatedMessage<UpdateStatus>>("UpdateAvailable", async authenticatedMessage =>
        {
            _logger.Log("[SignalR] Handler 'UpdateAvailable' executed", Category.Info, Priority.High);
            _logger.Log("[SignalR] Message received in handler: " + JsonSerializer.Serialize(authenticatedMessage), Category.Info, Priority.High);
            // No token is passed, so StopAsync cannot cancel a running download; it ends only when
            // it completes or the HttpClient timeout expires.
            await HandleAuthenticatedUpdateAsync(authenticatedMessage, CancellationToken.None).ConfigureAwait(false);
        });

        _conn.Reconnecting += _ =>
        {
            _logger.Log("[SignalR] Reconnecting...", Category.Info, Priority.Medium);
            return Task.CompletedTask;
        };
        _conn.Reconnected += _ =>
        {
            _logger.Log("[SignalR] Reconnected!", Category.Info, Priority.Medium);
            return Task.CompletedTask;
        };
        // Retries every 60 s with no limit; the loop ends when a start succeeds or a stop is
        // requested.
        _conn.Closed += async ex =>
        {
            // Retry in the background - the Shell will not hang
            while (!_stopRequested)
            {
                try
                {
                    await _conn.StartAsync().ConfigureAwait(false);
                    break;
                }
                catch
                {
                    await Task.Delay(TimeSpan.FromSeconds(SignalrReconnectTimeoutSeconds)).ConfigureAwait(false);
                }
            }
        };
    }

    /// <summary>
    /// Retries every 60 s until the hub connects or ct is cancelled; on cancellation the delay's
    /// exception is swallowed, so the method returns normally without a connection.
    /// </summary>
    public async Task StartAsync(CancellationToken ct = default)
    {
        var waitTime = TimeSpan.FromSeconds(SignalrReconnectTimeoutSeconds);
        // Cleared so that a service stopped earlier is again restarted by the Closed handler after
        // this start.
        _stopRequested = false;
        _logger.Log("[SignalR] StartAsync called", Category.Info, Priority.High);

        while (!ct.IsCancellationRequested)
        {
            try
            {
                _logger.Log("[SignalR] Attempting to connect to hub...", Category.Info, Priority.High);
                await _conn.StartAsync(ct).ConfigureAwait(false);
                _logger.Log("[SignalR] Hub connection successful", Category.Info, Priority.High);
                break;
            }
            catch (Exception ex)
            {
                _logger.Log("[SignalR] Error connecting: " + ex.Message, Category.Exception, Priority.High);
                try
                {
                    await Task.Delay(waitTime, ct).ConfigureAwait(false);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        // Set before stopping because StopAsync raises Closed; with the flag already true, the
        // handler's restart loop does not run.
        _stopRequested = true;
        if (_conn.State != HubConnectionState.Disconnected)
        {
            await _conn.StopAsync(ct).ConfigureAwait(false);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Set first for the same reason as in StopAsync, so that the connection closing during
        // disposal does not start a restart loop.
        _stopRequested = true;
        _downloadGate.Dispose();
        _http.Dispose();
        await _conn.DisposeAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Receives every hub message: rejects messages that fail validation, then hands the payload
    /// on; any exception is logged and not rethrown, so the SignalR handler does not fault.
    /// </summary>
    private async Task HandleAuthenticatedUpdateAsync(AuthenticatedMessage<UpdateStatus> authenticatedMessage, CancellationToken ct)
    {
        try
        {
            _logger.Log($"[SignalR] HandleAuthenticatedUpdateAsync called. Timestamp (UTC): {authenticatedMessage.TimestampUtc:O}", Category.Info, Priority.High);
            _logger.Log("[SignalR] Full message content: " + JsonSerializer.Serialize(authenticatedMessage), Category.Info, Priority.High);

            if (!ValidateMessage(authenticatedMessage))
            {
                // The ValidateMessage method handles logging internally
                return;
            }

            _logger.Log(@"ACCEPTED: SignalR message authenticated successfully", Category.Debug, Priority.High);

            await ProcessUpdatePayload(authenticatedMessage.Payload, ct).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            _logger.Log(@"Error processing authenticated SignalR message: " + ex.Message, Category.Exception, Priority.High);
        }
    }

    private async Task HandleUpdateAvailableAsync(UpdateStatus status, CancellationToken ct)
    {
        // Acts only when the server reports an update that is not yet marked as downloaded.
        if (!status.UpdateAvailable || status.Downloaded)
        {
            return;
        }

        // If another download is currently running, skip
        if (!await _downloadGate.WaitAsync(0, ct).ConfigureAwait(false))
        {
            return;
        }

        try
        {
            // The result is written back onto the payload object, and Publish(true) fires only
            // when the zip file was confirmed to exist.
            status.Downloaded = await TryDownloadAsync(ZipTempPath, ct).ConfigureAwait(false);
            if (status.Downloaded)
            {
                _eventAggregator.GetEvent<UpdateAvailableEvent>().Publish(true);
            }
        }
        catch
        {
            throw;
        }
        finally
        {
            // Runs only after the gate was acquired, since the early return on a busy gate happens
            // before the try.
            _downloadGate.Release();
        }
    }

    /// <summary>
    /// Returns false on a non-success HTTP status or when the zip has not appeared after polling;
    /// cancellation during polling throws instead of returning.
    /// </summary>
    private async Task<bool> TryDownloadAsync(string destinationPath, CancellationToken ct)
    {
        var body = new
        {
            destinationPath,
            force = ""
        };

        using HttpResponseMessage? resp = await _http.PostAsJsonAsync(DownloadQuery, body, ct).ConfigureAwait(false);
        if (!resp.IsSuccessStatusCode)
        {
            // The error body is read and discarded; it is not logged.
            _ = await resp.Content.ReadAsStringAsync(ct).ConfigureAwait(false);
            return false;
        }

        // Wait until the Updater has written the .zip (File-Poll Max ~5 s)
        string zipFile = Path.ChangeExtension(destinationPath, "zip");
        // With tries++ < 50 the loop checks 50 times with 100 ms delays between checks, about 5 s
        // in total.
        int tries = 0;
        while (!ct.IsCancellationRequested && tries++ < 50)
        {
            if (File.Exists(zipFile)) return true;

            await Task.Delay(100, ct).ConfigureAwait(false);
        }
        // One last check catches a file written during the final delay.
        return File.Exists(zipFile);
    }

    private bool ValidateMessage(AuthenticatedMessage<UpdateStatus> message)
    {
        // Validation is done entirely by the authentication helper; this method only adds logging
        // around its result.
        var validated = _authHelper.ValidateAuthenticatedMessage(message, 2);

        _logger.Log("[SignalR] HMAC validation result: " + (validated ? "VALID" : "INVALID"), Category.Info, Priority.High);

        if (!validated)
        {
            _logger.Log(@"REJECTED: SignalR message failed authentication", Category.Warn, Priority.High);
            _logger.Log($"Timestamp: {message.TimestampUtc:O}, HMAC: {message.HmacSignature}", Category.Warn, Priority.High);
        }

        return validated;
    }

    /// <summary>
    /// A null payload can arrive in an otherwise valid message, so it is checked after
    /// authentication and logged as a warning instead of throwing.
    /// </summary>
    private async Task ProcessUpdatePayload(UpdateStatus? updateStatus, CancellationToken ct)
    {
        if (updateStatus == null)
        {
            _logger.Log(@"Warning: Authenticated message has null payload", Category.Warn, Priority.Medium);
            return;
        }

        _logger.Log($"Processing update status. UpdateAvailable: {updateStatus.UpdateAvailable}, Downloaded: {updateStatus.Downloaded}", Category.Debug, Priority.Medium);
        _logger.Log("[SignalR] Full payload: " + JsonSerializer.Serialize(updateStatus), Category.Info, Priority.High);

        await HandleUpdateAvailableAsync(updateStatus, ct).ConfigureAwait(false);
    }
}
