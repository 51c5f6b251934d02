/*
 * Enrolls a user for mouse play. Execute ignores null, and when the current play mode is clicker
 * it first stops serial enrollment and disposes the enroll timer. It then switches the app state
 * to mouse mode, gives the user remote "M", marks the user enrolled and adds the user to
 * UsersEnrolledList. Finally it clears the enroll view's selection, closes that view and names an
 * empty group "UNTITLED".
 */
using System;
using System.Collections.ObjectModel;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands;

public class EnrollMouseUserCommand : IEnrollMouseUserCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly IContainerProvider _containerProvider;

    public EnrollMouseUserCommand(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _customLogger = containerProvider.Resolve<ICustomLogger>();
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    public event EventHandler CanExecuteChanged;

    public void Execute(object userenrolled)
    {
        try
        {
            var user = (IDbUser)userenrolled;
            if (user == null)
                return;

            var appState = _containerProvider.Resolve<IAppState>();
            if (appState.PlayMode.ToUpper() == "CLICKER")
            {
                _containerProvider.Resolve<ISerialClass>().StopEnrolling();
                _containerProvider.Resolve<IEnrollTimer>().disposeTimer();
            }

            // PlayMode is set after the clicker check, so that check sees the previous mode.
            appState.PlayMode = "MOUSE";
            user.Remote = "M";
            user.UserEnrolled = true;

            _containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList").Add(user);

            var enrollUserViewModel = _containerProvider.Resolve<IEnrollUserViewModel>();
            enrollUserViewModel.UserSelected = null;
            enrollUserViewModel.CancelEnrollViewCommand.Execute(null);

            var userViewModel = _containerProvider.Resolve<IUserViewModel>();
            // Only an empty string is replaced; a null GroupName stays null.
            if (userViewModel.GroupName == "")
                userViewModel.GroupName = "UNTITLED";
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }
}
