/*
 * An ICommand that also exposes DeleteUser for direct calls.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IRemovePlayerEnrolledUserCommand : ICommand
    {
        void DeleteUser();
    }
}
