using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    /// <summary>
    /// Reads the manager tunable that turns automatic downloads on or off.
    /// </summary>
    public interface IGetManagerTunableForAutomaticDownload : ICommand
    {
    }
}
