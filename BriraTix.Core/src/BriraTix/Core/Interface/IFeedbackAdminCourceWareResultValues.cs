/*
 * Describes a feedback courseware result option as a stored value and its shown text.
 */
namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminCourceWareResultValues
    {
        string FeedbackAdminCourceWareResultValue { get; set; }
        string FeedbackAdminCourceWareResultText { get; set; }
    }
}
