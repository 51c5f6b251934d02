/*
 * Declares an update contract: asynchronous readiness, need and download calls taking a
 * cancellation token, plus synchronous unpack, verification and cleanup steps.
 */
using Alchemy.Player.UpdaterShared.Models;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IBlackBoxUpdateService
{
    Task<bool> IsReadyAsync(CancellationToken cancellationToken);
    Task<bool> IsNeededAsync(string baseUrl, CancellationToken cancellationToken);
    Task<bool> DownloadAsync(string baseUrl, CancellationToken cancellationToken);
    bool Unpack();
    bool AllFilesExist();
    bool IsValid();
    void Cleanup();
}
