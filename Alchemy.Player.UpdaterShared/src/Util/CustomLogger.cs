/*
 * Routes the updater's log calls into the shared Alchemy.Logging Logger, which the constructor
 * sets up once with a log file path and a Raygun API key. Log maps Category to a LoggingLevel and
 * ignores Priority, while LogException passes exceptions straight through at ERROR level.
 */
using System;
using System.IO;
using System.Text.Json;
using Alchemy.Player.UpdaterShared.Interfaces;
using System.Diagnostics;
using Alchemy.Logging;
using Category = Alchemy.Player.UpdaterShared.Interfaces.Category;

namespace Alchemy.Player.UpdaterShared.Util
{
	public class CustomLogger : ICustomLogger
	{
		/// <summary>
		/// Returns a non-blank RaygunApiKey from appsettings.json in the base directory; a missing
		/// file, an absent or blank property, or a parse error falls back to RAYGUN_API_KEY, then
		/// to an empty string.
		/// </summary>
		private static string GetRaygunApiKey()
		{
			try
			{
				var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json");
				if (File.Exists(configPath))
				{
					var configJson = File.ReadAllText(configPath);
					var document = JsonDocument.Parse(configJson);
					if (document.RootElement.TryGetProperty("RaygunApiKey", out var apiKeyElement))
					{
						var apiKeyValue = apiKeyElement.GetString();
						if (!string.IsNullOrWhiteSpace(apiKeyValue))
						{
							return apiKeyValue;
						}
					}
				}
			}
			catch (Exception)
			{
				// ignore config read errors and fall back to environment variable
			}

			return Environment.GetEnvironmentVariable("RAYGUN_API_KEY") ?? string.Empty;
		}

		public CustomLogger()
		{
			try
			{
				// Get log file path from registry or create safe fallback
				string logFilePath = GetLogPath();

				// Must run before the Log calls below, which throw when Logger.FileLocation is
				// blank; any throw is caught and written to the Windows Event Log instead.
				Logger.Initialize(logFilePath, LoggingFilterLevel.All, GetRaygunApiKey());

				// Test the logging setup
				Log("CustomLogger initialized successfully for Silent Updater", Category.Info, Priority.High);
				Log($"Log file location: {logFilePath}", Category.Info, Priority.High);
				Log($"Application: SilentUpdater", Category.Info, Priority.High);
				Log($"Component: UpdaterService", Category.Info, Priority.High);
				Log($"Machine: {System.Environment.MachineName}", Category.Info, Priority.High);
				Log($"OS: {System.Environment.OSVersion}", Category.Info, Priority.High);
				Log($"Version: {GetUpdaterVersion()}", Category.Info, Priority.High);
			}
			catch (Exception ex)
			{
				// If logging setup fails, try to write to Event Log as fallback
				try
				{
					EventLog.WriteEntry("Alchemy.Player.UpdaterService",
						$"Failed to initialize CustomLogger: {ex}", EventLogEntryType.Warning);
				}
				catch
				{
					// Silent updater - cannot display interactive message boxes
				}
			}
		}

		private string GetUpdaterVersion()
		{
			try
			{
				return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown";
			}
			catch
			{
				return "Unknown";
			}
		}

		public void Log(string message, Category category, Priority priority)
		{
			// Throws rather than logging when Logger.FileLocation is null or whitespace; the
			// priority argument is never read.
			if (string.IsNullOrWhiteSpace(Logger.FileLocation)) throw new Exception("Logger File location not set.");

			//Log to LogEvents.txt
			this.LogEvent(message, category);
		}

		public void LogException(Exception ex)
		{
			Logger.Log(ex, this.GetType(), LoggingLevel.ERROR);
		}

		private void LogEvent(string message, Category category, Type objectType = default)
		{
			if (objectType == null)
				objectType = this.GetType();

			// Alias members such as Error or Internet share values with these four cases, so they
			// land here too; any other cast value is dropped.
			switch (category)
			{
				case Category.Debug:
					Logger.Log(message, objectType, LoggingLevel.DEBUG);
					break;
				case Category.Exception:
					Logger.Log(message, objectType, LoggingLevel.ERROR);
					break;
				case Category.Warn:
					Logger.Log(message, objectType, LoggingLevel.WARN);
					break;
				case Category.Info:
					Logger.Log(message, objectType, LoggingLevel.INFO);
					break;
				default:
					break;
			}
		}

		private string GetLogPath()
		{
			try
			{
				// Default is a Logs folder under ProgramData, using C:\ProgramData when the
				// variable is unset.
				var defaultPath = Path.Combine(
					Environment.GetEnvironmentVariable("ProgramData") ?? "C:\\ProgramData",
					"SymeRex", "PlayerUpdater", "Logs"
				);

				// A DataPath registry value overrides the default; GetValue returns null when the
				// key is absent, which the ?? covers.
				var logDir = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\SymeRex\\PlayerUpdater\\",
					"DataPath", defaultPath)?.ToString() ?? defaultPath;

				// Ensure directory exists
				if (!Directory.Exists(logDir))
				{
					Directory.CreateDirectory(logDir);
				}

				var logFileName = "LogEvents.txt";

				return Path.Combine(logDir, logFileName);
			}
			catch (Exception)
			{
				// Fallback to temp directory if all else fails
				var fallbackPath = Path.Combine(Path.GetTempPath(), "Alchemy_PlayerUpdater_Logs", "LogEvents.txt");
				// Failures above, such as a denied CreateDirectory, land here; errors in this
				// fallback reach the constructor's catch.
				var fallbackDir = Path.GetDirectoryName(fallbackPath);
				if (!string.IsNullOrEmpty(fallbackDir) && !Directory.Exists(fallbackDir))
				{
					Directory.CreateDirectory(fallbackDir);
				}
				return fallbackPath;
			}
		}
	}
}
