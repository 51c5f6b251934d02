/*
 * An ICommand that also exposes a way to stop its timer.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IRemoteChangeCommand : ICommand
    {
        void StopTimer();
    }
}
