/*
 * Updates a feedback view from course state events, resets it, and announces when it closes.
 */
using Alchemy.WebView.Models;
using System;

namespace BriraTix.Core.Interface
{
    public interface IRealTimeFeedbackViewModel
    {
        event EventHandler CloseRealTimeFeedbackViewEvent;
        void CloseRealTimeFeedbackView();
        void ResetRealTimeFeedback();
        void Update(CourseStateEventArgsModel model);
    }
}
