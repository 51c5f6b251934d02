/*
 * A WPF command that is always enabled. Each execution resolves the authentication service from
 * the container afresh and calls its authenticate method with false.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows.Input;

namespace BriraTix.ControlPanel.Commands
{
	public class StartAuthenticationCommand : ICommand
	{
		private readonly IContainerProvider _containerProvider;

		public StartAuthenticationCommand(IContainerProvider containerProvider) => _containerProvider = containerProvider;

		public bool CanExecute(object? user) => true;

		public event EventHandler? CanExecuteChanged;

		public void Execute(object? user) =>
            _containerProvider.Resolve<IAuthenticate>().authenticate(false);
	}
}
