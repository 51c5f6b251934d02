/*
 * Saves the display admin settings and then switches to the control panel by resolving
 * IViewControlPanelCommand and executing it with a null parameter. The control panel command runs
 * only if the save step returns without throwing. Otherwise the exception is logged and, for a
 * DisplayAdminUpdateViewModel parameter, its Message is set to the could-not-save text.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;
using BriraTix.Display.Model;
using BriraTix.Display.ViewModel;

namespace BriraTix.Display.Commands;

internal class DisplayAdminUpdateViewControlPanelCommand : IDisplayAdminUpdateViewControlPanelCommand
{
	private readonly ICustomLogger _customLogger;
	private readonly IContainerProvider _containerProvider;
	private readonly IMessages _msgCofig;


	public DisplayAdminUpdateViewControlPanelCommand(IContainerProvider containerProvider)
	{
		_containerProvider  = containerProvider;
		_msgCofig           = _containerProvider.Resolve<IMessages>();
		_customLogger       = _containerProvider.Resolve<ICustomLogger>();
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
            // A fresh save model is built on each call, so it resolves its services at that
            // moment.
            var displayAdminUpdateSaveModel = new DisplayAdminUpdateSaveData(_containerProvider);
            displayAdminUpdateSaveModel.SaveData(vm);

            var commands = _containerProvider.Resolve<IViewControlPanelCommand>();
            commands.Execute(null);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
            if (vm is DisplayAdminUpdateViewModel viewModel)
            {
                viewModel.Message = _msgCofig.getMessage("CouldNotSaveSuccessfully");
            }
        }

    }
}
