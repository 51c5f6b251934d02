namespace Alchemy.Logging
{
    /// <summary>
    /// The system-wide logging filter level used insure
    /// only a certain level of logging is sent out.
    /// </summary>
    /// <remarks>
    /// These enum names are purposefully set to match those
    /// used in log4net.
    /// </remarks>
    public enum LoggingFilterLevel : byte
    {
        /// <summary>
        /// No Logging (basically turns off logging).
        /// </summary>
        Off,
        /// <summary>
        /// Fatal error messages. The process is aborted.
        /// </summary>
        Fatal,
        /// <summary>
        /// Error messages. Applications should not continue if these occur.
        /// </summary>
        Error,
        /// <summary>
        /// Warning messages. 
        /// </summary>
        Warn,
        /// <summary>
        /// Informational messages that highlight the progress of the application at coarse-grained level.
        /// </summary>
        Info,
        /// <summary>
        /// Fine-grained information messages that are most useful to debug an application.
        /// </summary>
        Debug,
        /// <summary>
        /// Everything (all potentail logging is sent)
        /// </summary>
        All
    }
}
