/*
 * Backs the pairing popup for one learner. The chosen learner, a message line and the cancel
 * button's visibility are bindable properties, and the cancel, enroll and mouse-enroll commands
 * are fetched from the container each time a binding reads them. Choosing the facilitator is the
 * one action built here: it clears the selection, closes the popup through the cancel command, and
 * then passes the saved learner to the facilitator command.
 */
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Commands;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The pairing popup for one learner: while the base station binds, the learner presses a clicker,
/// or is enrolled with the mouse, or is made the facilitator instead.
/// </summary>
public class EnrollUserViewModel : ObservableObject, IEnrollUserViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    /// <summary>
    /// Kept as text that starts as "Visible" rather than as a Visibility value, so other code can
    /// switch it by assigning a string.
    /// </summary>
    private string _cancelButtonVisible = "Visible";
    private string _msgs = "";
    private IDbUser _userSelected;

    public EnrollUserViewModel(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
        // Created once, unlike the resolved commands below, because its action is a method of this
        // view model.
        ChooseFacilitatorCommand = new DelegateCommand(ChooseFacilitator);
    }

    public string CancelButtonVisible
    {
        get => _cancelButtonVisible;
        set { _cancelButtonVisible = value; RaisePropertyChanged("CancelButtonVisible"); }
    }

    public string Msgs
    {
        get => _msgs;
        set { _msgs = value; RaisePropertyChanged("Msgs"); }
    }

    public IDbUser UserSelected
    {
        get => _userSelected;
        set { _userSelected = value; RaisePropertyChanged("UserSelected"); }
    }

    public string EnrollUserTitle => _msgFile.getMessage("SetNumberAndRegisterRemote");
    public string CancelText => _msgFile.getMessage("Cancel");

    /// <summary>
    /// Each read resolves the command from the container, so the instance a binding gets depends on
    /// how that command is registered.
    /// </summary>
    public ICommand CancelEnrollViewCommand => Resolve<ICloseViewUserCommand>(_containerProvider);
    public ICommand EnrollUserCommand => Resolve<IEnrollUserCommand>(_containerProvider);
    public ICommand EnrollMouseUserCommand => Resolve<IEnrollMouseUserCommand>(_containerProvider);
    public ICommand ChooseFacilitatorCommand { get; }

    private void ChooseFacilitator()
    {
        // The learner is copied to a local first, because UserSelected is cleared and the popup
        // closed before the facilitator command runs, and that command still needs the learner.
        var user = UserSelected;
        UserSelected = null;
        CancelEnrollViewCommand.Execute(null);
        Resolve<IEnrollFacilitatorCommand>(_containerProvider).Execute(user);
    }
}
