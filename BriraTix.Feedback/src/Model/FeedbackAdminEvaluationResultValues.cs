/*
 * Supplies the On/Off choices for the evaluation results setting, each pairing a stored value with
 * localized display text.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Feedback.Model;

internal class FeedbackAdminEvaluationResultValues : IFeedbackAdminEvaluationResultValues
{
    /// <summary>
    /// Get Current Language messages
    /// </summary>
    /// <param name="containerProvider"></param>
    /// <param name="feedbackAdminEvaluationResultsValues"></param>
    public void BindAutoEvaluationResultsValues(IContainerProvider containerProvider, List<IFeedbackAdminEvaluationResultValues> feedbackAdminEvaluationResultsValues)
    {
        // Appends two new entries to the caller's list, "yes" with the "On" message and then "no"
        // with the "Off" message. The list is not cleared, so calling twice yields four entries,
        // and the instance this runs on is left unchanged.
        var msgCofig = containerProvider.Resolve<IMessages>();
        var feedbackAdminEvaluationResultValues = new FeedbackAdminEvaluationResultValues
        {
            feedbackAdminEvaluationResultsValue = "yes", feedbackAdminEvaluationResultsText = msgCofig.getMessage("On")
        };
        feedbackAdminEvaluationResultsValues.Add(feedbackAdminEvaluationResultValues);
        feedbackAdminEvaluationResultValues = new FeedbackAdminEvaluationResultValues
        {
            feedbackAdminEvaluationResultsValue = "no", feedbackAdminEvaluationResultsText = msgCofig.getMessage("Off")
        };
        feedbackAdminEvaluationResultsValues.Add(feedbackAdminEvaluationResultValues);
    }

    public string feedbackAdminEvaluationResultsValue { get; set; }

    public string feedbackAdminEvaluationResultsText { get; set; }
}
