/*
 * A command that also derives a manager URL from the current manager URL, download URL and
 * protocol.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface ILmsAdminUpdateOpenLmsUrlCommand : ICommand
    {
        string GetManagerUrl(string currentManagerUrl, string currentDownloadUrl, string currentProtocol);
    }
}
