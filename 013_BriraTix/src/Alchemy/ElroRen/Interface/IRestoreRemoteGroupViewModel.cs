using System.Windows.Input;
using Alchemy.ElroRen.Infrastructure;

namespace Alchemy.ElroRen.Interface
{
    public interface IRestoreRemoteGroupViewModel
    {
        ICommand CancelRestoreGroupViewCommand { get; }
        ICommand EnrollRemoteGroupUserCommand { get; }
        string Msgs { get; set; }
        /// <summary>
        /// This is a string, not a Visibility; if bound to Visibility, it must hold a member name
        /// such as Collapsed.
        /// </summary>
        string CancelButtonVisible { get; set; }
    }
}
