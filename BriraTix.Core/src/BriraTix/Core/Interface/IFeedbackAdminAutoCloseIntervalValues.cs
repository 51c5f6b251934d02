/*
 * Describes a feedback auto-close interval option as a stored value and its shown text.
 */
namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminAutoCloseIntervalValues
    {
        string FeedbackAdminAutoCloseIntervalValue { get; set; }
        string FeedbackAdminAutoCloseIntervalText { get; set; }
    }
}
