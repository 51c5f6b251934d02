using System;
using System.IO;
using Mindscape.Raygun4Net;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using log4net.Appender;
using log4net.Core;
using LogLevel = log4net.Core.Level;
using System.Linq;

namespace Alchemy.Logging
{
    /// <summary>
    /// The core logging class that allows for an event
    /// to be logged and saved to a file at a file location.
    /// </summary>
    public static class Logger
    {
        // the default log pattern; this only applies to text files-
        // loggly and raygun take json input and not log patterns
        private const string DefaultLogPattern = "%date %-5level %logger %message%newline";

        // the endpoint used to send exceptions to Raygun
        private const string ApiEndpointProxy = "https://proxy.example/raygun";

        // variables
        private static bool _isInitialized;
        private static ILog _log;
        private static RaygunClient? _raygunClient; // Raygun's RaygunClient class
        private static MemoryAppender? _memoryAppender;

        /// <summary>
        /// Sets the logging filter level to All;
        /// also defaults a temp file location
        /// for the log file in the current user's
        /// temp folder.
        /// </summary>
        public static void Initialize()
        {
            // A null file location selects the temp-folder default in the full overload.
            Initialize(null, LoggingFilterLevel.All, null, null);
        }

        /// <summary>
        /// Sets the logging filter level to All and the API key
        /// used to send exceptions to Raygun;
        /// also defaults a temp file location
        /// for the log file in the current user's
        /// temp folder.
        /// </summary>
        /// <remarks>
        /// This varient is used by the authoring tool so that
        /// Raygun will be the only service used for tracking
        /// exceptions.
        /// </remarks>
        public static void Initialize(string exceptionTrackingKey)
        {
            Initialize(null, LoggingFilterLevel.All, exceptionTrackingKey, null);
        }

        /// <summary>
        /// Sets the log file to the provided location to be used
        /// for all subsequent logging, the logging filter to the
        /// provided level, the API key to be used
        /// to send exceptions to Raygun, and the version number of the
        /// software for tracking in Raygun.
        /// </summary>
        public static void Initialize(string logFileLocation, LoggingFilterLevel logFilterLevel, string exceptionTrackingKey, string? version = null)
        {
            // Initialization may run only once; a second call throws. The flag is set only at the
            // end, so a call that throws partway leaves it false.
            if (!_isInitialized)
            {
                // Set the API key on our Raygun instance to be used to send exceptions.
                var raygunSettings = new RaygunSettings { ApiEndpoint = new Uri(ApiEndpointProxy), ApplicationVersion = version };
                // A null or empty key leaves ApiKey unset on the settings.
                if (!string.IsNullOrEmpty(exceptionTrackingKey))
                    raygunSettings.ApiKey = exceptionTrackingKey;

                if (!string.IsNullOrWhiteSpace(version))
                    raygunSettings.ApplicationVersion = version;

                _raygunClient = new RaygunClient(raygunSettings);

                // default the log file location if one wasn't provided
                if (string.IsNullOrEmpty(logFileLocation))
                    logFileLocation = $"{Path.GetTempPath()}AlchemyEventLog_{DateTime.Now:MMddyyy}.log";

                // get the hierarchy from log4net-
                // we are basically hijecking ALL logging
                // in the application and making log4net
                // the master logging client
                var repository = (Hierarchy)LogManager.GetRepository();

                // Create a new compiler trace (aka debug trace) appender
                TraceAppender traceAppender = new TraceAppender();

                // create our pattern layout
                PatternLayout patternLayout = new PatternLayout
                {
                    ConversionPattern = DefaultLogPattern
                };

                // activate it
                patternLayout.ActivateOptions();

                // set our compiler trace appender with this pattern layout
                traceAppender.Layout = patternLayout;

                // activate it
                traceAppender.ActivateOptions();

                // add the compiler trace appender to our log client
                repository.Root.AddAppender(traceAppender);

                // setup our memory appender for the events
                _memoryAppender = new MemoryAppender();

                // activate it
                _memoryAppender.ActivateOptions();

                // Create a new rolling file appender
                RollingFileAppender rollingFileAppender = new RollingFileAppender();
                // The trace appender and the file share one activated layout, so both write the
                // same line format.
                rollingFileAppender.Layout = patternLayout;
                rollingFileAppender.AppendToFile = true;
                // Composite rolls the file by both date and size. Each file grows to at most 10MB,
                // and 10 size backups are kept per date.
                rollingFileAppender.RollingStyle = RollingFileAppender.RollingMode.Composite;
                rollingFileAppender.MaxSizeRollBackups = 10;
                rollingFileAppender.MaximumFileSize = "10MB";
                // With a non-static file name, the date pattern is added to the active file's
                // name. PreserveLogFileNameExtension puts it before ".log", as in
                // "AlchemyEventLog_X_dd-MMM-yyyy.log" rather than after the extension.
                rollingFileAppender.StaticLogFileName = false;
                rollingFileAppender.File = logFileLocation;
                rollingFileAppender.DatePattern = "_dd-MMM-yyyy";
                rollingFileAppender.PreserveLogFileNameExtension = true;
                rollingFileAppender.ActivateOptions();

                // add the memory appender
                repository.Root.AddAppender(_memoryAppender);

                // add the rolling file appender
                repository.Root.AddAppender(rollingFileAppender);

                // Values not listed, including All, set the root to All, so nothing is filtered.
                switch (logFilterLevel)
                {
                    case LoggingFilterLevel.Off:
                        repository.Root.Level = LogLevel.Off;
                        break;
                    case LoggingFilterLevel.Fatal:
                        repository.Root.Level = LogLevel.Fatal;
                        break;
                    case LoggingFilterLevel.Error:
                        repository.Root.Level = LogLevel.Error;
                        break;
                    case LoggingFilterLevel.Warn:
                        repository.Root.Level = LogLevel.Warn;
                        break;
                    case LoggingFilterLevel.Info:
                        repository.Root.Level = LogLevel.Info;
                        break;
                    case LoggingFilterLevel.Debug:
                        repository.Root.Level = LogLevel.Debug;
                        break;
                    default:
                        repository.Root.Level = LogLevel.All;
                        break;
                }

                // The repository is marked configured by hand because the appenders were added in
                // code rather than through a configurator.
                repository.Configured = true;

                _isInitialized = true;
            }
            else
            {
                throw new Exception("Initialization has already been called.");
            }
        }

        /// <summary>
        /// Logs a message to the log file.
        /// </summary>
        public static void Log(string message, Type type, LoggingLevel loggingLevel = LoggingLevel.Info)
        {
            LogEvent(loggingLevel, message, null, type);
        }

        /// <summary>
        /// Logs an exception to the log file and sends it to Raygun.
        /// </summary>
        public static void Log(Exception exception, Type type, LoggingLevel loggingLevel = LoggingLevel.Error)
        {
            LogEvent(loggingLevel, null, exception, type);
            // LogEvent throws before initialization, so Raygun is never reached while
            // _raygunClient is still null. SendAsync is not awaited, so the caller continues
            // without waiting for the send.
            _raygunClient.SendAsync(exception);
        }

        public static LoggingEvent[] GetEvents()
        {
            // The memory appender exists only after Initialize; until then this call has no
            // appender to read. It returns every event captured since the last ResetEvents.
            return _memoryAppender.GetEvents();
        }

        public static void ResetEvents()
        {
            _memoryAppender.Clear();
        }

        private static void LogEvent(LoggingLevel loggingLevel, string message, Exception exception, Type type)
        {
            if (_isInitialized)
            {
                // get the client
                _log = LogManager.GetLogger(type);

                // per the logging level used log it
                switch (loggingLevel)
                {
                    // Levels are mapped by name, not by number. LoggingLevel puts Info before
                    // Warn, so its numeric order differs from LoggingFilterLevel and log4net. Info
                    // and any unlisted value fall to the default branch.
                    case LoggingLevel.Fatal:
                        _log.Fatal(message, exception);
                        break;
                    case LoggingLevel.Error:
                        _log.Error(message, exception);
                        break;
                    case LoggingLevel.Warn:
                        _log.Warn(message, exception);
                        break;
                    case LoggingLevel.Debug:
                        _log.Debug(message, exception);
                        break;
                    default:
                        _log.Info(message, exception);
                        break;
                }
            }
            else
            {
                throw new Exception("Cannot call log method prior to initialization.");
            }
        }

        /// <summary>
        /// Gets the location of the current log file if one has been provided.
        /// </summary>
        public static string FileLocation
        {
            get
            {
                var repository = (Hierarchy)LogManager.GetRepository();

                // RollingFileAppender derives from FileAppender, so the rolling appender is found
                // here. Before initialization there is none, and an empty string is returned.
                var fileAppender = repository.Root.Appenders.OfType<FileAppender>().FirstOrDefault();
                return fileAppender is null ? string.Empty : fileAppender.File;
            }
        }

        /// <summary>
        /// Gets the logging filter level for the current log file.
        /// </summary>
        public static string FilterLevel
        {
            get
            {
                var root = ((Hierarchy)LogManager.GetRepository()).Root;
                // The level shown is the root's level as set during initialization.
                return root is null ? string.Empty : root.Level.DisplayName;
            }
        }
    }
}
