/*
 * Command that asks the player view model to close the exit view. CanExecute is always true, and
 * the closing itself is done by the view model's CloseExitView.
 */
using System;
using BriraTix.Core.Interface;

namespace BriraTix.Player.Commands
{
    public class CloseExitViewCommand : ICloseExitViewCommand
    {
        private readonly IPlayerViewModel _viewModel;

        public bool CanExecute(object param)
        {
            return true;
        }

        public CloseExitViewCommand(IPlayerViewModel vm)
        {
            _viewModel = vm;
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            _viewModel.CloseExitView();
        }
    }
}
