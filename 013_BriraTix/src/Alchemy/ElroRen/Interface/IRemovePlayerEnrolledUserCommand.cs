using System.Windows.Input;

namespace Alchemy.ElroRen.Interface
{
    public interface IRemovePlayerEnrolledUserCommand : ICommand
    {
        /// <summary>
        /// Calling DeleteUser directly bypasses ICommand.CanExecute.
        /// </summary>
        void DeleteUser();
    }
}
