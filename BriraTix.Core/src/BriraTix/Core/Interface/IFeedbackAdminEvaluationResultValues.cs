/*
 * Describes a feedback evaluation result option as a stored value and its shown text.
 */
namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminEvaluationResultValues
    {
        string feedbackAdminEvaluationResultsValue { get; set; }
        string feedbackAdminEvaluationResultsText { get; set; }
    }
}
