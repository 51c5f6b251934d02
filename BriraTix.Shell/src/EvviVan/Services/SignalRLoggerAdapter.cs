using System;
using Alchemy.SignalRAuthentication;
using BriraTix.Core.Interface;

namespace BriraTix.EvviVan.Services;

/// <summary>
/// Passes the SignalR message checks' log calls to the player's logger, warnings and errors at high
/// priority.
/// </summary>
public sealed class SignalRLoggerAdapter : ISignalRLogger
{
    private readonly ICustomLogger _logger;

    public SignalRLoggerAdapter(ICustomLogger logger)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void LogInfo(string message) => _logger.Log(message, Category.Info, Priority.Medium);

    public void LogWarning(string message) => _logger.Log(message, Category.Warn, Priority.High);

    public void LogDebug(string message) => _logger.Log(message, Category.Debug, Priority.Low);

    public void LogError(string message) => _logger.Log(message, Category.Exception, Priority.High);

    public void LogException(Exception exception) => _logger.LogException(exception);
}
