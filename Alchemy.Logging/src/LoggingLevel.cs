namespace Alchemy.Logging
{
    /// <summary>
    /// This enum defines the logging levels available
    /// for use when calling the Log methods-
    /// only messages of the given level and above are logged
    /// per the LoggingFilterLevel.
    /// </summary>
    /// <remarks>
    /// These enum names are purposefully set to match those
    /// used in log4net.
    /// </remarks>
    public enum LoggingLevel : byte
    {
        /// <summary>
        /// Fatal error messages. The process is aborted.
        /// </summary>
        Fatal,
        /// <summary>
        /// Error messages. Applications should not continue if these occur.
        /// </summary>
        Error,
        /// <summary>
        /// Informational messages that highlight the progress of the application at coarse-grained level.
        /// </summary>
        /// <remarks>
        /// This is set as the default level on Log methods that do not set a specific
        /// level to avoid having to always supply the minimum info that should be logged.
        /// </remarks>
        Info,
        /// <summary>
        /// Warning messages. 
        /// </summary>
        Warn,        
        /// <summary>
        /// Fine-grained information messages that are most useful to debug an application.
        /// </summary>
        Debug,
        /// <summary>
        /// Other spellings the callers use, each the same level as the member it names.
        /// </summary>
        Normal = Info,
        INFO = Info,
        WARN = Warn,
        ERROR = Error,
        DEBUG = Debug
    }
}
