/*
 * Opens the new-user form in a child window. A user with the UserView role gets a 250x400 window
 * whose "CPRegionName" region shows a freshly reset NewUserView. A user without that role gets a
 * 200x360 window that loads authentication into the same region. In both cases the messages
 * service records this command as SelectedCommand, and the window then pops up.
 */
using System;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using BriraTix.User.Commands;
using BriraTix.User.View;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;

namespace BriraTix.User.Commands
{
    /// <summary>
    /// Command class to open the New User view pertaining to
    /// to this module.
    /// </summary>
    public class NewUserViewCommand : INewUserViewCommand
    {
        #region Fields

        private readonly IRegionManager _regionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly ICustomLogger _customLogger;

        #endregion Fields

        public NewUserViewCommand(IContainerProvider containerProvider, IRegionManager rvr)
        {
            _containerProvider = containerProvider;
            _regionManager = rvr;
            _customLogger = _containerProvider.Resolve<ICustomLogger>();
        }


        #region INewUserViewCommand Members

        //is command in state where it can execute
        public Boolean CanExecute(object param)
        {
            return true;
        }

        //notify any control of state change
        public event EventHandler CanExecuteChanged;

        public void Execute(object param)
        {
            try
            {
                var childWindow = _containerProvider.Resolve<IShowChildWindow>();
                var messages = _containerProvider.Resolve<IMessages>();

                // The role check decides whether the form is shown directly or the authentication
                // step comes first.
                if (_containerProvider.Resolve<IQuatetroRoles>().hasRole(RoleTypes.UserView))
                {
                    childWindow.InitializeChildWindow(_containerProvider, 250, 400, true, WindowStyle.SingleBorderWindow);
                    var cpwindow = _regionManager.Regions["CPRegionName"];
                    messages.SelectedCommand = _containerProvider.Resolve<INewUserViewCommand>();
                    var newUsr = _containerProvider.Resolve<NewUserView>();
                    // Only the first view is removed, so the region ends up holding just the new
                    // form if it held at most one view before.
                    if (cpwindow.Views.Any())
                        cpwindow.Remove(cpwindow.Views.First());
                    cpwindow.Add(newUsr);
                    // Resetting clickCount to 0 makes NewUserCommand start again at its
                    // confirmation step. This only runs when the view's DataContext implements
                    // INewUserViewModel.
                    if (newUsr.DataContext is INewUserViewModel vm)
                    {
                        vm.CancelButton = messages.getMessage("Close");
                        vm.SaveButton = messages.getMessage("Save");
                        vm.NewUserID = "";
                        vm.NewFirstName = "";
                        vm.NewLastName = "";
                        vm.IsFocused = true;
                        vm.Msgs = "";
                        vm.clickCount = 0;
                    }

                    // Main view does not need new login
                    _containerProvider.Resolve<INewUserViewModel>().ShowSingleUserAuthentication = false;
                    // These two settings are made on the view model resolved from the container,
                    // not on the DataContext checked above.
                    _containerProvider.Resolve<INewUserViewModel>().ViewControlPanelVisible = Visibility.Visible;
                }
                else
                {
                    // Without the role, the smaller window holds the authentication content loaded
                    // into "CPRegionName".
                    childWindow.InitializeChildWindow(_containerProvider, 200, 360, true, WindowStyle.SingleBorderWindow);
                    var cpwindow = _regionManager.Regions["CPRegionName"];
                    messages.SelectedCommand = _containerProvider.Resolve<INewUserViewCommand>();
                    // Storing SelectedCommand just before this call is what lets a later step know
                    // which command started it.
                    _containerProvider.Resolve<IViewAuthentication>().LoadAuthentication(cpwindow, _containerProvider, true);
                }
                // Called on both paths, after the region content has been set.
                childWindow.PopupChildWindow(false);
            }
            catch (Exception exp)
            {
                // Any failure is only logged, and the child window may already be initialized by
                // then.
                _customLogger.LogException(exp);
            }

        }
        #endregion INewUserViewCommand Members
    }
}
