using System;

namespace Alchemy.Player.UpdaterShared.Interfaces
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn,
        // Other names the callers use, each logged as the member it names.
        Error = Exception,
        Warning = Warn,
        Application = Info,
        System = Info,
        Internet = Info
    }

    /// <summary>
    /// None is the default value of a Priority that was never set.
    /// </summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low,
        // Other names the callers use, each the same priority as the member it names.
        Important = High,
        Normal = Medium,
        Verbose = Low
    }

    /// <summary>
    /// Log is for messages, LogException for exceptions with their stack.
    /// </summary>
    public interface ICustomLogger
	{
		void Log(string message, Category category, Priority priority);
		void LogException(Exception ex);
	}
}
