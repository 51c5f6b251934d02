/*
 * Closes the real-time feedback view through the shared view-model instance, logs the close and
 * brings the application's main window back to the front. Any exception thrown along the way is
 * logged, not propagated.
 */
using System;
using System.Windows;
using Prism.Ioc;
using BriraTix.Core.Interface;

namespace Alchemy.RealTimeFeedback.Commands;

public class CloseRealTimeFeedbackViewCommand : ICloseRealTimeFeedbackViewCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IRealTimeFeedbackViewModel _viewModel;

    public CloseRealTimeFeedbackViewCommand(ICustomLogger customLogger,  IContainerProvider containerProvider)
    {
        _customLogger = customLogger;
        // This resolves the same named instance the feedback views bind to, so closing acts on the
        // state they display.
        _viewModel = containerProvider.Resolve<IRealTimeFeedbackViewModel>("SingletonRealTimeFeedbackViewModel");
    }

    public bool CanExecute(object param) => true;

    public event EventHandler CanExecuteChanged;

    public void Execute(object param)
    {
        try
        {
            _viewModel?.CloseRealTimeFeedbackView();

            _customLogger.Log("QUATETRO tracker -- Closing Real Time Feedback View", Category.Info, Priority.Low);
            Application.Current.MainWindow.Activate();
        }
        catch (Exception exception)
        {
            _customLogger.LogException(exception);
        }
    }
}
