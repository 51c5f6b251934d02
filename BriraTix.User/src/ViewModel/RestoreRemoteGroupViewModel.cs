/*
 * Gives the restore popup two learner collections registered by name, RestoreRemoteGroupList and
 * UsersEnrolledList, fetched once in the constructor, with its title, cancel text, cancel button
 * visibility and a message line. The cancel and enroll commands are resolved anew on each read of
 * their property.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;
using Prism.Ioc;

namespace BriraTix.User.ViewModel;

/// <summary>
/// The popup that restores the last group with clickers: the members still to press their
/// clicker, and those already back in the session.
/// </summary>
public class RestoreRemoteGroupViewModel : ObservableObject, IRestoreRemoteGroupViewModel
{
    private readonly IContainerProvider _containerProvider;
    private readonly IMessages _msgFile;
    /// <summary>
    /// Visibility kept as a string for binding; the cancel button starts visible and the message
    /// empty.
    /// </summary>
    private string _cancelButtonVisible = "Visible";
    private string _msgs = "";

    public RestoreRemoteGroupViewModel(IContainerProvider containerProvider)
    {
        _containerProvider = containerProvider;
        _msgFile = Resolve<IMessages>(containerProvider);
        RestoreRemoteGroupList = containerProvider.Resolve<ObservableCollection<IDbUser>>("RestoreRemoteGroupList");
        UsersEnrolledList = containerProvider.Resolve<ObservableCollection<IDbUser>>("UsersEnrolledList");
    }

    public ObservableCollection<IDbUser> RestoreRemoteGroupList { get; }
    public ObservableCollection<IDbUser> UsersEnrolledList { get; }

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

    public string RestoreGroupTitle => _msgFile.getMessage("RestoreLastGroup");
    public string CancelText => _msgFile.getMessage("Cancel");

    public ICommand CancelRestoreGroupViewCommand => Resolve<ICloseRestoreRemoteGroupViewCommand>(_containerProvider);
    public ICommand EnrollRemoteGroupUserCommand => Resolve<IEnrollRemoteGroupUserCommand>(_containerProvider);
}
