/*
 * Extends the basic logger facade with logging by type, several exception logging variants and
 * message-box logging. It also keeps a list of event strings that GetEvents returns and
 * ResetEvents resets.
 */
using System;
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface ICustomLogger : ILoggerFacade
    {
        void Log(string message, Category category, Priority priority, Type objectType);
        void LogException(Exception ex);
        void LogMessageBox(string message, Category category, Priority priority);
        void LogExceptionMessage(Exception ex);
        void LogExceptionDisplayCustomText(Exception ex, string customMessage);
        List<string> GetEvents();
        void ResetEvents();
    }
}
