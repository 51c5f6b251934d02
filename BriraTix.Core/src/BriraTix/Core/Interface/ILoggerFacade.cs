/*
 * Base logging contract that takes a message with a category and a priority.
 */
namespace BriraTix.Core.Interface
{
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
