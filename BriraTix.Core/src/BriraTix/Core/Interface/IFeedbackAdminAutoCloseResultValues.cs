/*
 * Describes a feedback auto-close result option as a value and its text.
 */
namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminAutoCloseResultValues
    {
        string feedbackAdminAutoCloseResultValue { get; set; }
        string feedbackAdminAutoCloseResultText { get; set; }
    }
}
