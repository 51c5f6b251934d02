/*
 * Reports network connectivity as a single true or false check.
 */
using BriraTix.Core.Infrastructure;

namespace BriraTix.Core.Interface
{
    public interface INetConnection
    {
        bool CheckNetConnectivity();
    }
}
