/*
 * Adapts ISignalRLogger calls onto an ICustomLogger: info as Info/Medium, warnings as Warn/High,
 * debug as Debug/Low, errors as Exception/High, and exceptions pass through to LogException.
 */
using System;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.SignalRAuthentication;
using Category = Alchemy.Player.UpdaterShared.Interfaces.Category;

namespace Alchemy.Player.UpdaterShared.Util
{
	public class SignalRLoggerAdapter : ISignalRLogger
	{
		private readonly ICustomLogger _logger;

		public SignalRLoggerAdapter(ICustomLogger logger)
		{
			// A null logger fails at construction rather than on the first log call.
			_logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}

		public void LogInfo(string message)
		{
			_logger.Log(message, Category.Info, Priority.Medium);
		}

		public void LogWarning(string message)
		{
			_logger.Log(message, Category.Warn, Priority.High);
		}

		public void LogDebug(string message)
		{
			_logger.Log(message, Category.Debug, Priority.Low);
		}

		public void LogError(string message)
		{
			_logger.Log(message, Category.Exception, Priority.High);
		}

		public void LogException(Exception exception)
		{
			_logger.LogException(exception);
		}
	}
}
