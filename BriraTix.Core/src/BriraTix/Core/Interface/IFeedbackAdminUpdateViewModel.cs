/*
 * View model contract for feedback administration. It exposes read-only label and button texts,
 * option lists for courseware, test, evaluation and auto-close results and for auto-close
 * intervals, and the settable flags and selected interval that hold the chosen settings.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IFeedbackAdminUpdateViewModel
    {
        /// <summary>
        /// These texts are get-only, so the view can read them but cannot change them.
        /// </summary>
        string FeedbackAdminTitle { get; }
        string FeedbackAdminlblCoursewareResults { get; }
        string FeedbackAdminlblTestResults { get; }
        string FeedbackAdminlblEvaluationResults { get; }
        string FeedbackAdminlblAutoCloseInterval { get; }
        string FeedbackAdminlblAutoCloseResults { get; }
        string FeedbackAdminbtnShowAll { get; }
        string FeedbackAdminbtnSubmit { get; }
        string FeedbackAdminbtnCancel { get; }
        /// <summary>
        /// Each option list uses its own pair interface, although all of them share the same value
        /// and text shape.
        /// </summary>
        List<IFeedbackAdminCourceWareResultValues> FeedbackAdminCourseWareResultsValues { get; }
        List<IFeedbackAdminTestResultValues> FeedbackAdminTestResultValues { get; }
        List<IFeedbackAdminEvaluationResultValues> FeedbackEvaluationResultValues { get; }
        List<IFeedbackAdminAutoCloseResultValues> FeedbackAutoCloseResultValues { get; }
        List<IFeedbackAdminAutoCloseIntervalValues> FeedbackAdminCmbAutoCloseIntervalValues { get; }
        /// <summary>
        /// Each result type has a bool checked flag, while the auto-close interval is chosen as a
        /// string value.
        /// </summary>
        bool IsCourceWareResultChecked { get; set; }
        bool IsTestResultChecked { get; set; }
        bool IsEvaluationResultChecked { get; set; }
        string AutoCloseIntervalSeletedValue { get; set; }
        bool IsAutoCloseResultChecked { get; set; }
        string Message { get; set; }
    }
}
