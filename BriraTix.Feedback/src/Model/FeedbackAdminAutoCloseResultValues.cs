/*
 * Supplies the two on/off choices for the auto-close-results option. BindAutoCloseResultValues
 * resolves the message source from the container. It then appends one entry with value "yes" and
 * one with "no" to a list the caller owns. Each entry carries the localized "On" or "Off" text.
 */
using Prism.Ioc;
using System.Collections.Generic;

namespace BriraTix.Feedback.Model
{
    /// <summary>
    /// Holds FeedbackAdmin AutoCloseResult values
    /// </summary>
    internal class FeedbackAdminAutoCloseResultValues : BriraTix.Core.Interface.IFeedbackAdminAutoCloseResultValues
    {
        public string feedbackAdminAutoCloseResultValue { get; set; }
        public string feedbackAdminAutoCloseResultText { get; set; }


        /// <summary>
        /// Reads nothing from this instance and builds new objects instead, so any instance can
        /// fill any list. Entries already in the list are kept, and "yes" always lands before "no".
        /// </summary>
        public void BindAutoCloseResultValues(IContainerProvider containerProvider, List<BriraTix.Core.Interface.IFeedbackAdminAutoCloseResultValues> feedbackAdminAutoCloseResultValues)
        {
            BriraTix.Core.Interface.IMessages _MsgFile = containerProvider.Resolve<BriraTix.Core.Interface.IMessages>();

            FeedbackAdminAutoCloseResultValues feedbackAdminAutoCloseResultValue = new FeedbackAdminAutoCloseResultValues
            {
                feedbackAdminAutoCloseResultValue = "yes",
                feedbackAdminAutoCloseResultText = _MsgFile.getMessage("On")
            };
            feedbackAdminAutoCloseResultValues.Add(feedbackAdminAutoCloseResultValue);

            feedbackAdminAutoCloseResultValue = new FeedbackAdminAutoCloseResultValues
            {
                feedbackAdminAutoCloseResultValue = "no",
                feedbackAdminAutoCloseResultText = _MsgFile.getMessage("Off")
            };
            feedbackAdminAutoCloseResultValues.Add(feedbackAdminAutoCloseResultValue);
        }
    }
}
