/*
 * Extends ICommand without adding members, so only the type itself differs.
 */
using System.Windows.Input;

namespace BriraTix.Core.Interface
{
    public interface IPlayerViewCommand : ICommand
    {
    }
}
