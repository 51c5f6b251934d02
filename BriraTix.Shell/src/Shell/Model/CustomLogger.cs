/*
 * Sends log messages, exceptions and user-facing error boxes to a static Logger. The Logger is set
 * up once, in the constructor, with a log file under a data folder read from the registry.
 * LogEvent maps each Category to a logging level and is shared by both Log overloads and
 * LogMessageBox. The exception methods log first and then, when asked, show a WPF message box.
 * GetEvents and ResetEvents read and clear the Logger's event list, returning the events as
 * formatted strings.
 */
using Alchemy.Logging;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using MessageBox = System.Windows.MessageBox;


namespace BriraTix.Shell.Model
{
    public class CustomLogger : ICustomLogger, ILoggerFacade
    {
        /// <summary>
        /// Passed as the third argument to Logger.Initialize, together with the log path and the
        /// All filter level.
        /// </summary>
        private const string RaygunApiKey = "YOUR_RAYGUN_API_KEY";

        public CustomLogger()
        {
            // Failures here are swallowed so that construction always succeeds. The three-argument
            // Log checks Logger.FileLocation before writing and throws when it is blank.
            try
            {
                Logger.Initialize(GetLogPath(), LoggingFilterLevel.All, RaygunApiKey);
            }
            catch (Exception)
            {
                //ignore
            }
        }

        public void Log(string message, Category category, Priority priority)
        {
            // Only this overload checks the location; an empty or whitespace location throws
            // before anything is logged.
            if (string.IsNullOrWhiteSpace(Logger.FileLocation))
                throw new Exception("Logger File location not set.");
            LogEvent(message, category);
        }

        /// <summary>
        /// Logs under the caller's type instead of CustomLogger, so entries are attributed to
        /// objectType. A null type falls back to CustomLogger in LogEvent.
        /// </summary>
        public void Log(string message, Category category, Priority priority, Type objectType)
        {
            LogEvent(message, category, objectType);
        }

        /// <summary>
        /// Logs first, then shows a modal OK box whose title and icon follow the category. For
        /// example, Category.Warn is logged at Warn and shown titled Warning with the warning icon.
        /// Both switches list the same four categories, so any other category is neither logged nor
        /// shown.
        /// </summary>
        public void LogMessageBox(string message, Category category, Priority priority)
        {
            LogEvent(message, category);
            switch (category)
            {
                case Category.Question:
                    WPFMessageBox.Show(message, "Question", MessageBoxButton.OK, MessageBoxImage.Question);
                    break;
                case Category.Warn:
                    WPFMessageBox.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                case Category.Exception:
                    WPFMessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                case Category.Info:
                    WPFMessageBox.Show(message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
            }
        }

        /// <summary>
        /// Passes no custom text, so the box shows ex.Message.
        /// </summary>
        public void LogExceptionMessage(Exception ex)
        {
            LogExceptionDisplayCustomText(ex, null);
        }

        public void LogException(Exception ex)
        {
            // Records the exception object itself at Error level, attributed to CustomLogger.
            Logger.Log(ex, GetType(), LoggingLevel.Error);
        }

        public void LogExceptionDisplayCustomText(Exception ex, string customMessage)
        {
            LogException(ex);
            // A null, empty or whitespace customMessage falls back to the exception's own message.
            WPFMessageBox.Show(string.IsNullOrWhiteSpace(customMessage) ? ex.Message : customMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The one place that maps Category to LoggingLevel: Question goes to Debug, Warn to Warn,
        /// Exception to Error and Info to Info. Any other category writes nothing.
        /// </summary>
        private void LogEvent(string message, Category category, Type objectType = null)
        {
            if (objectType == null)
                objectType = GetType();
            switch (category)
            {
                case Category.Question:
                    Logger.Log(message, objectType, LoggingLevel.Debug);
                    break;
                case Category.Warn:
                    Logger.Log(message, objectType, LoggingLevel.Warn);
                    break;
                case Category.Exception:
                    Logger.Log(message, objectType, LoggingLevel.Error);
                    break;
                case Category.Info:
                    Logger.Log(message, objectType, LoggingLevel.Info);
                    break;
            }
        }

        /// <summary>
        /// Formats each event as an invariant-culture timestamp, a dash, then its text. A message
        /// object is preferred over an exception object, and events carrying neither are left out,
        /// so the list can be shorter than the event count.
        /// </summary>
        public List<string> GetEvents()
        {
            var logResult = new List<string>();
            foreach (var item in Logger.GetEvents())
            {
                if (item.MessageObject != null)
                    logResult.Add($"{item.TimeStamp.ToString(CultureInfo.InvariantCulture)} - {item.MessageObject}");
                else if (item.ExceptionObject != null)
                    logResult.Add($"{item.TimeStamp.ToString(CultureInfo.InvariantCulture)} - {item.ExceptionObject}");
            }
            return logResult;
        }

        public void ResetEvents()
        {
            Logger.ResetEvents();
        }

        /// <summary>
        /// Builds the log file path from the DataPath registry value. The fallback is a DATA folder
        /// under the folder named by the ProgramData environment variable.
        /// </summary>
        private string GetLogPath()
        {
            string defaultDataPath = Environment.GetEnvironmentVariable("ProgramData") + @"\Alchemy Systems\Quatetro\DATA";
            // The default applies when the key or its DataPath value is missing. For example,
            // DataPath D:\Data gives D:\Data\LOGS\LogEvents.txt.
            return (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Alchemy Systems\QUATETRO\", "DataPath", defaultDataPath)?.ToString() ?? defaultDataPath) + @"\LOGS\LogEvents.txt";
        }
    }
}
