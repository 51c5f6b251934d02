/*
 * Makes a user the facilitator held by the user view model. Kiosk mode is read once, at
 * construction, from the selfservice_mode configuration key. Execute ignores a null user. If a
 * facilitator is already set and kiosk mode is off, it asks for confirmation with an OK/Cancel box
 * and goes on only on OK. DoWork clears the facilitator mark on the first flagged user in
 * UserList, marks the matching user by student number in kiosk mode, and then stores the user on
 * the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.Commands;

public class EnrollFacilitatorCommand : IEnrollFacilitatorCommand
{
    private readonly ICustomLogger _customLogger;
    private readonly bool _kioskMode;
    private readonly IMessages _msgFile;
    private readonly IContainerProvider _containerProvider;
    private string _facilitatorErrorMessage;

    public EnrollFacilitatorCommand(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = containerProvider.Resolve<IMessages>();
        var quatetroConfig = containerProvider.Resolve<IQuatetroConfig>();
        _customLogger = containerProvider.Resolve<ICustomLogger>();
        // "yes" in any letter case turns kiosk mode on and any other value turns it off; a null
        // config value throws here, during construction.
        _kioskMode =  quatetroConfig.getConfigValue("//training_module//selfservice_mode").Equals("yes", StringComparison.InvariantCultureIgnoreCase);
    }

    public string FacilitatorErrorMessage =>
        _facilitatorErrorMessage
        ?? (_facilitatorErrorMessage = _msgFile.getMessage("FacilitatorErrorMessage"));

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

            if (user != null)
            {
                // If there's an existing facilitator and we're not in kiosk mode, prompt to continue
                if (_containerProvider.Resolve<IUserViewModel>().FacilitatorUser != null && !_kioskMode)
                {
                    var msgResult = WPFMessageBox.Show(FacilitatorErrorMessage, "Question",
                        MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    // Any result other than OK leaves the current facilitator unchanged.
                    if (msgResult == MessageBoxResult.OK)
                    {
                        DoWork(user);
                    }
                    
                }
                else
                {
                    DoWork(user);
                }
            }
        }
        catch (Exception e)
        {
            _customLogger.LogException(e);
        }
    }

    private void DoWork(IDbUser user)
    {
        // If there's an existing facilitator, update their enrollment status
        var currentFacilitator = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
            .FirstOrDefault(p => p.IsFacilitator);
        if (currentFacilitator != null)
        {
            currentFacilitator.UpdateFacilitatorEnrollment(false);
        }

        // In kiosk mode, we need to find and update the selected user
        if (_kioskMode)
        {
            // Outside kiosk mode only the view model changes. The enrollment flag on the UserList
            // entry is set only here, matched by StudentNumber, and nothing is set if no entry
            // matches.
            var selectedFacilitator = _containerProvider.Resolve<ObservableCollection<IDbUser>>("UserList")
                .FirstOrDefault(p => p.StudentNumber == user.StudentNumber);
            selectedFacilitator?.UpdateFacilitatorEnrollment(true);
        }

        _containerProvider.Resolve<IUserViewModel>().FacilitatorUser = user;
    }
}
