/*
 * Closes the manage-group popup. It removes the first view from the content region when that
 * region exists, resets SearchText2 on the manage user view model, and closes the child window.
 * Any exception is logged and swallowed, which leaves the remaining steps undone.
 */
using System;
using BriraTix.Core.Interface;
using System.Linq;
using Prism.Ioc;
using Prism.Regions;
using System.Windows.Input;

namespace BriraTix.User.Commands
{
    public class CloseManageGroupCommand : ICloseManageGroupCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IManageUserViewModel _viewModel;

        public CloseManageGroupCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            // The view model is resolved once at construction rather than per execution, so every
            // Execute resets the instance obtained here.
            _viewModel = _containerProvider.Resolve<IManageUserViewModel>();
            _customLogger = containerProvider.Resolve<ICustomLogger>();
        }

        public bool CanExecute(object user)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;

        /// <summary>
        /// The parameter is not used.
        /// </summary>
        public void Execute(object user)
        {
            try
            {
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var contentRegion = _regionManager.Regions["CPRegionName"];
                    if (contentRegion.Views.Any())
                    {
                        contentRegion.Remove(contentRegion.Views.First());
                    }
                }

                // Reset after the view is removed and before the window closes, so a failure in
                // region handling leaves SearchText2 untouched.
                _viewModel.SearchText2 = string.Empty;

                IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                childWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
