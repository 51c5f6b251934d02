/*
 * Supplies the two on/off choices for the courseware-results option. Each entry pairs a stored
 * value, "yes" or "no", with display text from the message source under the keys "On" and "Off".
 * BindCourceWareResultValues resolves that source from the container and appends both entries to a
 * list the caller passes in.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System.Collections.Generic;

namespace BriraTix.Feedback.Model
{
    /// <summary>
    ///  Holds FeedbackAdmin CourceWareResult values
    /// </summary>
    public class FeedbackAdminCourceWareResultValues : IFeedbackAdminCourceWareResultValues
    {
        /// <summary>
        /// Gets the FeedbackAdmin CourceWareResult value
        /// </summary>
        public string FeedbackAdminCourceWareResultValue { get; set; }

        /// <summary>
        /// Gets the FeedbackAdmin CourceWareResult Text
        /// </summary>
        public string FeedbackAdminCourceWareResultText { get; set; }

        /// <summary>
        /// Works on the passed list only, not on this instance's own properties. Existing entries
        /// stay, and the two new ones follow in the order "yes" then "no".
        /// </summary>
        public void BindCourceWareResultValues(IContainerProvider containerProvider, List<IFeedbackAdminCourceWareResultValues> courceWareResultValues)
        {
            IMessages _MsgFile = containerProvider.Resolve<IMessages>();

            FeedbackAdminCourceWareResultValues FeedbackAdminCourceWareResultValue = new FeedbackAdminCourceWareResultValues
            {
                FeedbackAdminCourceWareResultValue = "yes",
                FeedbackAdminCourceWareResultText = _MsgFile.getMessage("On")
        };

            courceWareResultValues.Add(FeedbackAdminCourceWareResultValue);
            FeedbackAdminCourceWareResultValue = new FeedbackAdminCourceWareResultValues
            {
                FeedbackAdminCourceWareResultValue = "no",
                FeedbackAdminCourceWareResultText = _MsgFile.getMessage("Off")
            };
            courceWareResultValues.Add(FeedbackAdminCourceWareResultValue);
        }
    }
}
