/*
 * View model contract for enrolling the selected user, with enroll and cancel commands. The cancel
 * button's visibility is held as a string.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IEnrollUserViewModel
    {
        ICommand CancelEnrollViewCommand { get; }
        ICommand EnrollUserCommand { get; }
        string CancelButtonVisible { get; set; }
        string Msgs { get; set; }
        IDbUser UserSelected { get; set; }
    }
}
