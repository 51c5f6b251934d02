/*
 * Writes the feedback result settings from a feedback admin view model into the training module
 * config, with no UI work, so each caller decides what happens after saving.
 */
using BriraTix.Core.Interface;

namespace BriraTix.Feedback.Model;

internal class FeedbackAdminSaveData
{
    /// <summary>
    /// Save results data into config
    /// </summary>
    /// <param name="vm"></param>
    /// <param name="sisConfig"></param>
    public void SaveData(object vm, IQuatetroConfig sisConfig)
    {
        // Each checkbox maps to "yes" when the parameter is an IFeedbackAdminUpdateViewModel and
        // the box is checked, otherwise to "no"; a null or other object writes "no" to all four
        // flag keys.
        string? UserInput = vm is IFeedbackAdminUpdateViewModel viewModel && viewModel.IsCourceWareResultChecked ? "yes" : "no";
        sisConfig.UpdateConfigValue("//training_module//show_bi_results", UserInput);

        string? testUserInput = vm is IFeedbackAdminUpdateViewModel feedbackAdminUpdateViewModel && feedbackAdminUpdateViewModel.IsTestResultChecked ? "yes" : "no";
        sisConfig.UpdateConfigValue("//training_module//show_test_results", testUserInput);

        string? evalUserInput = vm is IFeedbackAdminUpdateViewModel updateViewModel && updateViewModel.IsEvaluationResultChecked ? "yes" : "no";
        sisConfig.UpdateConfigValue("//training_module//show_eval_results", evalUserInput);

        // The interval is written as the view model holds it, and skipped when the parameter is
        // not that view model.
        if (vm is IFeedbackAdminUpdateViewModel iFeedbackAdminUpdateViewModel)
        {
            string? timerUserInput = iFeedbackAdminUpdateViewModel.AutoCloseIntervalSeletedValue;
            sisConfig.UpdateConfigValue("//training_module//results_timer", timerUserInput);
        }

        string? autoCloseUserInput = vm is IFeedbackAdminUpdateViewModel feedbackAdminUpdateViewModel1 && feedbackAdminUpdateViewModel1.IsAutoCloseResultChecked ? "yes" : "no";
        sisConfig.UpdateConfigValue("//training_module//results_timer_autoclose", autoCloseUserInput);
    }
}
