/*
 * Opens the badge registration view in a popup child window, but only when the config value for
 * the training module's barcode display is "yes". In either case it then sets IsFocused on the
 * user view model. The logger is resolved once at construction. The config, child window and view
 * are resolved from the container on each execution. Any exception is logged rather than rethrown,
 * and it also skips the focus step.
 */
using System;
using BriraTix.Core.Interface;
using System.Linq;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;
using System.Windows.Input;

namespace BriraTix.User.Commands
{
    public class BadgeRegistrationViewCommand : IBadgeRegistrationViewCommand, ICommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IUserViewModel _viewModel;

        public BadgeRegistrationViewCommand(IContainerProvider containerProvider, IRegionManager rm, IUserViewModel vm)
        {
            _containerProvider = containerProvider;
            _regionManager = rm;
            _viewModel = vm;

            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }
        public bool CanExecute(object param)
        {
            return true;
        }

        public event EventHandler? CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                // Only the exact string "yes" opens the window. Any other value goes straight to
                // setting IsFocused.
                if (_containerProvider.Resolve<IQuatetroConfig>().getConfigValue("//training_module//show_barcode") == "yes")
                {
                    IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                    // The window is prepared at 415 by 440 first, filled through the region, and
                    // shown only after the view is added.
                    childWindow.InitializeChildWindow(_containerProvider, 415, 440, true, System.Windows.WindowStyle.SingleBorderWindow, null, null);

                    IRegion region = _regionManager.Regions["CPRegionName"];

                    BadgeRegistrationView brv = _containerProvider.Resolve<BadgeRegistrationView>();
                    // Only the first existing view is removed before the new one is added, so
                    // repeated executions replace one earlier view rather than stacking views.
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                    region.Add(brv);

                    childWindow.PopupChildWindow(false);
                }

                _viewModel.IsFocused = true;
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
