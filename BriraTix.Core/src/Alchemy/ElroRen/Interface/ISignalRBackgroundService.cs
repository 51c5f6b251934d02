/*
 * Async start and stop, each taking an optional CancellationToken that defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BriraTix.Core.Interface
{
    public interface ISignalRBackgroundService
    {
        Task StartAsync(CancellationToken ct = default);
        Task StopAsync(CancellationToken ct = default);

    }
}
