/*
 * Writes messages to the Windows Application event log under a fixed source, at error, information
 * or warning level. All three methods register the source on first use and swallow every
 * exception, so logging never breaks the caller.
 */
using System.Diagnostics;

namespace Alchemy.InstallShield.Helper
{
    public static class EventLogging
    {
        /// <summary>
        /// Source name shown in Event Viewer; it must be registered before WriteEntry can use it.
        /// </summary>
        private const string EventLogSource = "Alchemy Player Installer";
        private const string EventLogLocation = "Application";

        public static void LogException(string message)
        {
            try
            {
                // Checking for and creating the source usually needs administrator rights; without
                // them this throws and the entry is silently dropped.
                if (!EventLog.SourceExists(EventLogSource))
                {
                    EventLog.CreateEventSource(EventLogSource, EventLogLocation);
                }

                EventLog.WriteEntry(EventLogSource, message, EventLogEntryType.Error);
            }
            catch
            {
                // ignored
            }
        }

        public static void Log(string message)
        {
            try
            {
                if (!EventLog.SourceExists(EventLogSource))
                {
                    EventLog.CreateEventSource(EventLogSource, EventLogLocation);
                }

                EventLog.WriteEntry(EventLogSource, message, EventLogEntryType.Information);
            }
            catch
            {
                // ignored
            }
        }

        public static void LogWarning(string message)
        {
            try
            {
                if (!EventLog.SourceExists(EventLogSource))
                {
                    EventLog.CreateEventSource(EventLogSource, EventLogLocation);
                }

                EventLog.WriteEntry(EventLogSource, message, EventLogEntryType.Warning);
            }
            catch
            {
                // ignored
            }
        }
    }
}
