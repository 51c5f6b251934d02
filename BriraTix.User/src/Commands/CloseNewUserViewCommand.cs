/*
 * Handles closing the new-user popup in two stages, keyed on the view model's clickCount. If the
 * parameter is an INewUserViewModel with clickCount equal to 1, the command clears the form and
 * button captions, resets clickCount to 0 and leaves the window open. Otherwise it removes the
 * content region's first view and closes the child window. Exceptions are logged and swallowed.
 */
using System;
using BriraTix.Core.Interface;
using System.Linq;
using Prism.Ioc;
using Prism.Regions;
using System.Windows.Input;

namespace BriraTix.User.Commands
{
    public class CloseNewUserViewCommand : ICloseNewUserViewCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IMessages _sisMsg;
        private readonly IContainerProvider _containerProvider;

        public CloseNewUserViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _sisMsg = _containerProvider.Resolve<IMessages>();
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }

        #region ICommand Members

        public bool CanExecute(object x)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;

        public void Execute(object x)
        {
            try
            {
                // A parameter that is not an INewUserViewModel, including null, becomes null here
                // and always takes the closing path.
                var viewModel = x as INewUserViewModel;

                // Example: with clickCount 1, the form is reset and clickCount set to 0, so the
                // window stays open and the next call closes it. Any other value, such as 0 or 2,
                // closes immediately.
                if (viewModel != null && viewModel.clickCount == 1)
                {
                    // Captions are looked up by key from the message source rather than written as
                    // literals.
                    viewModel.CancelButton = _sisMsg.getMessage("Close");
                    viewModel.SaveButton = _sisMsg.getMessage("Save");
                    viewModel.NewUserID = "";
                    viewModel.NewFirstName = "";
                    viewModel.NewLastName = "";
                    viewModel.IsFocused = true;
                    viewModel.Msgs = "";
                    viewModel.clickCount = 0;
                }
                else
                {

                    // Checking the region name first lets the window still close when the region
                    // is absent.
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
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }

        #endregion
    }
}
