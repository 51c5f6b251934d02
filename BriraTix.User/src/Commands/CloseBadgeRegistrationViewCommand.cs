/*
 * Closes the badge registration popup in three steps. It detaches the user view model's
 * window-closing handler, removes the first view from the content region if that region exists,
 * and closes the child window. An exception in any step is logged and swallowed, so the steps
 * after it are skipped.
 */
using System;
using BriraTix.Core.Interface;
using System.Linq;
using Prism.Ioc;
using Prism.Regions;
using System.Windows.Input;

namespace BriraTix.User.Commands
{
    public class CloseBadgeRegistrationViewCommand : ICloseBadgeRegistrationViewCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IUserViewModel _userViewModel;

        public CloseBadgeRegistrationViewCommand(IContainerProvider containerProvider, IRegionManager rvr, IUserViewModel userViewModel)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _userViewModel = userViewModel;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        #region ICommand Members

        /// <summary>
        /// Always executable, and CanExecuteChanged is never raised in this class.
        /// </summary>
        public bool CanExecute(object x)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;

        public void Execute(object x)
        {
            try
            {
                // Called before the region and window are torn down, so a failure here also skips
                // both of those steps.
                _userViewModel.RemoveWindowClosingEvent();

                // The region is checked by name first, so a missing region skips straight to
                // closing the child window.
                if (_regionManager.Regions.ContainsRegionWithName("CPRegionName"))
                {
                    var contentRegion = _regionManager.Regions["CPRegionName"];
                    if (contentRegion.Views.Any())
                    {
                        contentRegion.Remove(contentRegion.Views.First());
                    }
                }

                IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                childWindow.CloseChildWindow(_containerProvider);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        #endregion
    }
}
