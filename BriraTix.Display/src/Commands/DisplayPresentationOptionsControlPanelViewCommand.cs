/*
 * Switches to the control panel by resolving IViewControlPanelCommand and executing it. Any
 * exception is logged and not raised, and unlike the admin update variant nothing is saved first.
 */
using System;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.Display.Commands;

public class DisplayPresentationOptionsControlPanelViewCommand : IDisplayPresentationOptionsControlPanelViewCommand
{
	private readonly ICustomLogger _customLogger;
	private readonly IContainerProvider _containerProvider;

	public DisplayPresentationOptionsControlPanelViewCommand(IContainerProvider containerProvider)
	{
		_containerProvider = containerProvider;
		_customLogger = _containerProvider.Resolve<ICustomLogger>();
	}
	public bool CanExecute(object param)
    {
		return true;
    }
	public event EventHandler CanExecuteChanged;
	public void Execute(object param)
    {
        try
        {
            var commands = _containerProvider.Resolve<IViewControlPanelCommand>();
            // The parameter given to this command is ignored; the control panel command always
            // receives null.
            commands.Execute(null);
        }
        catch (Exception ex)
        {
            _customLogger.LogException(ex);
        }
    }
}
