/*
 * Saves the feedback admin settings from a view model into the training module config, then closes
 * the popup. Execute writes "yes" or "no" for each checkbox and the chosen auto-close interval as
 * given. It then puts a localized success message on the view model, removes the first view from
 * the "CPRegionName" region and closes the child window. Any exception is logged and replaces the
 * message with the localized failure text, leaving the window open.
 */
using System;
using System.Linq;
using BriraTix.Core.Interface;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

namespace BriraTix.Feedback.Command;

/// <summary>
/// Feedback Admin SaveCommand Command 
/// </summary>
public class FeedbackAdminUpdateSaveCommand : IFeedbackAdminUpdateSaveCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRegionManager _regionManager;
    private readonly IMessages msgCofig;

    private readonly IContainerProvider _containerProvider;

    public FeedbackAdminUpdateSaveCommand(IContainerProvider containerProvider, IRegionManager rm)
    {
        _containerProvider = containerProvider;
        _regionManager = rm;
        // Messages and logger are resolved once at construction, so the catch block can still
        // report a failure thrown inside Execute.
        msgCofig = _containerProvider.Resolve<IMessages>();
        _customLogger = _containerProvider.Resolve<ICustomLogger>();
    }

    public bool CanExecute(object param)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object vm)
    {
        try
        {
            IQuatetroConfig? sisConfig = _containerProvider.Resolve<IQuatetroConfig>();
            // A parameter that is not the view model makes each flag below write "no" rather than
            // throw, so a null argument sets all four yes/no keys to "no".
            string? UserInput = vm is IFeedbackAdminUpdateViewModel viewModel && viewModel.IsCourceWareResultChecked ? "yes" : "no";
            sisConfig.UpdateConfigValue("//training_module//show_bi_results", UserInput);

            string? testUserInput = vm is IFeedbackAdminUpdateViewModel feedbackAdminUpdateViewModel && feedbackAdminUpdateViewModel.IsTestResultChecked ? "yes" : "no";
            sisConfig.UpdateConfigValue("//training_module//show_test_results", testUserInput);

            string? evalUserInput = vm is IFeedbackAdminUpdateViewModel updateViewModel && updateViewModel.IsEvaluationResultChecked ? "yes" : "no";
            sisConfig.UpdateConfigValue("//training_module//show_eval_results", evalUserInput);

            // Only the timer key needs the view model itself; with any other parameter
            // results_timer is not written.
            if (vm is IFeedbackAdminUpdateViewModel iFeedbackAdminUpdateViewModel)
            {
                string? timerUserInput = iFeedbackAdminUpdateViewModel.AutoCloseIntervalSeletedValue;
                sisConfig.UpdateConfigValue("//training_module//results_timer", timerUserInput);
            }

            string? autoCloseUserInput = vm is IFeedbackAdminUpdateViewModel feedbackAdminUpdateViewModel1 && feedbackAdminUpdateViewModel1.IsAutoCloseResultChecked ? "yes" : "no";
            sisConfig.UpdateConfigValue("//training_module//results_timer_autoclose", autoCloseUserInput);

            // The success message is set only after every config write above has returned without
            // throwing.
            if (vm is IFeedbackAdminUpdateViewModel { } resultMessage)
            {
                resultMessage.Message = msgCofig.getMessage("SavedSuccessfully");
            }

            if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
            {
                IRegion controlPanelRegion = _regionManager.Regions["CPRegionName"];
                if (controlPanelRegion.Views.Any())
                {
                    controlPanelRegion.Remove(controlPanelRegion.Views.First());
                }
            }

            _containerProvider.Resolve<IShowChildWindow>().CloseChildWindow(_containerProvider);
        }
        catch (Exception exception)
        {
            // If a write throws partway, the keys before it have already been passed to
            // UpdateConfigValue, and the popup stays open showing the failure message.
            _customLogger.LogException(exception);
            if (vm is IFeedbackAdminUpdateViewModel { } resultMessage)
            {
                resultMessage.Message = msgCofig.getMessage("CouldNotSaveSuccessfully");
            }
        }
    }
}
