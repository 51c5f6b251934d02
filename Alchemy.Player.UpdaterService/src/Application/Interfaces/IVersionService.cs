/*
 * Declares version lookups: local and pending versions synchronously, and latest-version info or a
 * remote Version asynchronously from a base URL.
 */
using Alchemy.Player.UpdaterService.DTO;


namespace Alchemy.Player.UpdaterService.Application.Interfaces;

public interface IVersionService
{
    Version GetLocalVersion();
    
    Version GetPendingVersion();
    
    Task<UpdateVersionInfo> GetLatestVersionAsync(string baseUrl, CancellationToken cancellationToken);

    Task<Version> GetRemoteVersionAsync(string baseUrl, CancellationToken cancellationToken);
}
