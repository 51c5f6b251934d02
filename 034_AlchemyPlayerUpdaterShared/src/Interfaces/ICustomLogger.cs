using System;

namespace Alchemy.Player.UpdaterShared.Interfaces
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    /// <summary>
    /// None is the default value of a Priority that was never set.
    /// </summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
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
