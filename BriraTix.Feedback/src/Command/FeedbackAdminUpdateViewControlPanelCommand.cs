/*
 * Saves the feedback admin settings and then returns to the control panel. Execute hands the view
 * model and the resolved config to FeedbackAdminSaveData, which writes the result flags, then runs
 * the resolved IViewControlPanelCommand with a null parameter. A failure in either step is logged
 * and sets the localized failure message on the view model.
 */
using System;
using BriraTix.Core.Interface;
using BriraTix.Feedback.Model;
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace BriraTix.Feedback.Command;

public class FeedbackAdminUpdateViewControlPanelCommand : IFeedbackAdminUpdateViewControlPanelCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages msgCofig;

    public FeedbackAdminUpdateViewControlPanelCommand(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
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
        IQuatetroConfig? sisConfig = _containerProvider.Resolve<IQuatetroConfig>();

        try
        {
            var saveData = new FeedbackAdminSaveData();
            // The control panel command runs only if saving completed without throwing.
            saveData.SaveData(vm, sisConfig);
            IViewControlPanelCommand viewModel = _containerProvider.Resolve<IViewControlPanelCommand>();
            viewModel.Execute(null);
        }
        catch (Exception exception)
        {
            _customLogger.LogException(exception);
            if (vm is IFeedbackAdminUpdateViewModel { } resultMessage)
            {
                resultMessage.Message = msgCofig.getMessage("CouldNotSaveSuccessfully");
            }
        }
    }
}
