/*
 * Supplies the On/Off choices for the test results setting as pairs of value and localized text.
 */
using System.Collections.Generic;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Feedback.Model;

public class FeedbackAdminTestResultValues : IFeedbackAdminTestResultValues
{
    /// <summary>
    /// Get Current Language messages
    /// </summary>
    /// <param name="containerProvider"></param>
    /// <param name="TestResultValues"></param>
    public void BindTestResultValues(IContainerProvider containerProvider, List<IFeedbackAdminTestResultValues> TestResultValues)
    {
        // Adds two new entries to the given list, "yes" labelled with the "On" message and then
        // "no" with "Off". Existing entries are kept, so repeated calls add duplicates. The stored
        // values match the "yes"/"no" strings the save path writes for show_test_results.
        var msgCofig = containerProvider.Resolve<IMessages>();
        var feedbackAdminTestResultValues = new FeedbackAdminTestResultValues
        {
            FeedbackAdminTestResultValue = "yes", FeedbackAdminTestResultText = msgCofig.getMessage("On")
        };
        TestResultValues.Add(feedbackAdminTestResultValues);
        feedbackAdminTestResultValues = new FeedbackAdminTestResultValues
        {
            FeedbackAdminTestResultValue = "no", FeedbackAdminTestResultText = msgCofig.getMessage("Off")
        };
        TestResultValues.Add(feedbackAdminTestResultValues);
    }

    public string FeedbackAdminTestResultValue { get; set; }

    public string FeedbackAdminTestResultText { get; set; }
}
