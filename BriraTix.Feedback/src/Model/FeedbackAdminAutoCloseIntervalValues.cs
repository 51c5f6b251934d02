namespace BriraTix.Feedback.Model
{
    /// <summary>
    ///  Holds FeedbackAdmin AutoCloseInterval values
    /// </summary>
    public class FeedbackAdminAutoCloseIntervalValues : BriraTix.Core.Interface.IFeedbackAdminAutoCloseIntervalValues
    {
        /// <summary>
        /// Gets or sets Feedback Admin AutoClose Interval value
        /// </summary>
        public string FeedbackAdminAutoCloseIntervalValue { get; set; }

        /// <summary>
        /// Gets or sets Feedback Admin AutoClose Interval Text
        /// </summary>
        public string FeedbackAdminAutoCloseIntervalText { get; set; }
    }
}
