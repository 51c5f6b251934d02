/*
 * Command that closes the manage-remotes view through its view model. It is only enabled while the
 * player view model is not updating a user. Any failure is logged and does not propagate.
 */
using BriraTix.Core.Interface;
using Prism.Ioc;
using System;
using System.Windows.Input;

namespace BriraTix.Player.Commands
{
    public class CloseManageRemotesCommand : ICloseManageRemotesCommand
    {
        private readonly IManageRemotesViewModel _viewModel;
        private readonly IPlayerViewModel _playerViewModel;
        private readonly ICustomLogger _customLogger;        

        public bool CanExecute(object param)
        {
            // Returns false while UpdatingUserInCP is set, which stops the remotes view from
            // closing mid-update.
            return !_playerViewModel.UpdatingUserInCP;
        }

        public CloseManageRemotesCommand(
            IContainerProvider containerProvider,
            IManageRemotesViewModel vm,IPlayerViewModel playerViewModel)
        {
            _viewModel = vm;
            _playerViewModel = playerViewModel;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }


        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {               

                _viewModel.CloseManageRemotes();
                
                
            }
            catch (Exception ex)
            {
                // Clears any cursor override so a wait cursor does not stay on screen after the
                // failure. The exception is logged, not rethrown.
                Mouse.OverrideCursor = null;
                _customLogger.LogExceptionMessage(ex);
            }
        }
    }
}
