using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Starts the Blackbox updater and closes the player; a boxed true asks the updater to restart.
    /// </summary>
    public interface ILaunchUpdaterCommand : ICommand
    {
    }
}
