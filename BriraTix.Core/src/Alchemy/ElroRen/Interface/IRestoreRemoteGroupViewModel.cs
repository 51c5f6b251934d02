/*
 * Restore-group popup surface: cancel and enroll commands, a message, and cancel-button visibility
 * held as a string.
 */
using System.Windows.Input;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface
{
    public interface IRestoreRemoteGroupViewModel
    {
        ICommand CancelRestoreGroupViewCommand { get; }
        ICommand EnrollRemoteGroupUserCommand { get; }
        string Msgs { get; set; }
        string CancelButtonVisible { get; set; }
    }
}
