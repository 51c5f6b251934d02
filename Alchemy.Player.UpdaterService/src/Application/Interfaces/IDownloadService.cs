/*
 * Declares downloads mapping a DownloadRequest to a DownloadResponse, with DownloadFileAsync's
 * extension flag defaulting to true, plus a cancellable Version fetch.
 */
using Alchemy.Player.UpdaterShared.Models;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IDownloadService
{
    Task<DownloadResponse> DownloadFileAsync(DownloadRequest request, bool shouldChangeExtensionToZip = true);
    Task<DownloadResponse> DownloadBlackBoxUpdateAsync(DownloadRequest request);
    Task<Version> DownloadBlackboxVersionAsync(CancellationToken cancellationToken);
}
