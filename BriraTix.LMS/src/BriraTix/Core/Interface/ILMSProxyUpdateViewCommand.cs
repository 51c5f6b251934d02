/*
 * Adds no members to ICommand; it is the type under which the proxy update view command is
 * registered.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface ILMSProxyUpdateViewCommand : ICommand
    {
    }
}
