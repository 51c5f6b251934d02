/*
 * Opens a child window whose content depends on the caller's role. A superuser gets the new-user
 * form with its fields reset, and anyone else gets the authentication view in the same region. In
 * both cases a command is stored as SelectedCommand on the message object before the window pops
 * up. The self-service training setting also hides the control panel and clears roles for
 * superusers, or sets AllowClose on the authentication view model for others. Exceptions,
 * including a null config value reaching Equals, are logged and swallowed.
 */
using BriraTix.Core.Interface;
using BriraTix.User.View;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Linq;
using System.Windows;

namespace BriraTix.User.Commands
{
    public class SelfServiceNewUserViewCommand : ISelfServiceNewUserViewCommand
    {
        private readonly ICustomLogger _customLogger;
        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;

        public SelfServiceNewUserViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = containerProvider.Resolve<ICustomLogger>();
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
                IShowChildWindow childWindow = _containerProvider.Resolve<IShowChildWindow>();
                IMessages msgFile = _containerProvider.Resolve<IMessages>();
                IQuatetroRoles Roles = _containerProvider.Resolve<IQuatetroRoles>();

                // The role is checked once; clearing roles later in this branch does not change
                // the branch already taken.
                if (Roles.hasRole(RoleTypes.SUPERUSER))
                {
                    childWindow.InitializeChildWindow(_containerProvider, 250, 400, true, WindowStyle.SingleBorderWindow);
                    IRegion region = _regionManager.Regions["CPRegionName"];
                    // Set to the new-user command here; the other branch stores this command's own
                    // interface instead.
                    msgFile.SelectedCommand = _containerProvider.Resolve<INewUserViewCommand>();
                    NewUserView view = _containerProvider.Resolve<NewUserView>();
                    if (region.Views.Any())
                    {
                        region.Remove(region.Views.First());
                    }
                    region.Add(view);
                    // Resets the inputs, the message text and the click counter so the form opens
                    // blank; this is skipped if the view's DataContext is not an
                    // INewUserViewModel.
                    if (view.DataContext is INewUserViewModel vm)
                    {
                        vm.CancelButton = msgFile.getMessage("Cancel");
                        vm.SaveButton = msgFile.getMessage("Save");
                        vm.NewUserID = "";
                        vm.NewFirstName = "";
                        vm.NewLastName = "";
                        vm.IsFocused = true;
                        vm.Msgs = "";
                        vm.clickCount = 0;
                        IQuatetroConfig systemConfigManager = _containerProvider.Resolve<IQuatetroConfig>();
                        // Self-service mode is on only when the value is "yes", in any case.
                        if (systemConfigManager.getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Roles are cleared after the superuser check has already picked this
                            // branch, and the form's control panel is hidden.
                            Roles.Clear();
                            vm.ViewControlPanelVisible = Visibility.Hidden;
                        }
                    }
                }
                else
                {
                    IQuatetroConfig systemConfigManager = _containerProvider.Resolve<IQuatetroConfig>();
                    if (systemConfigManager.getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // In self-service mode, AllowClose is set on the authentication view model
                        // before the view is loaded.
                        IAuthenticationSingleUserViewModel vm = _containerProvider.Resolve<IAuthenticationSingleUserViewModel>();
                        vm.AllowClose = true;
                    }

                    // Non-superusers get a smaller window: 200 by 360, against 250 by 400 for the
                    // new-user form.
                    childWindow.InitializeChildWindow(_containerProvider, 200, 360, true, WindowStyle.SingleBorderWindow);

                    IRegion region = _regionManager.Regions["CPRegionName"];
                    msgFile.SelectedCommand = _containerProvider.Resolve<ISelfServiceNewUserViewCommand>();

                    IViewAuthentication authView = _containerProvider.Resolve<IViewAuthentication>();
                    authView.LoadAuthentication(region, _containerProvider, false);
                }
                // Both branches pop up the window the same way, after the region content has been
                // loaded.
                childWindow.PopupChildWindow(true);
            }
            catch (Exception ex)
            {
                _customLogger.LogException(ex);
            }
        }
    }
}
