/*
 * Describes a feedback test result option as a value and its text.
 */
namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminTestResultValues
    {
        string FeedbackAdminTestResultValue { get; set; }
        string FeedbackAdminTestResultText { get; set; }
    }
}
