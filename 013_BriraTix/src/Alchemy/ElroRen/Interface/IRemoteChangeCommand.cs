using System.Windows.Input;

namespace Alchemy.ElroRen.Interface
{
    /// <summary>
    /// An ICommand that also exposes StopTimer to callers outside command execution.
    /// </summary>
    public interface IRemoteChangeCommand : ICommand
    {
        void StopTimer();
    }
}
