using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public abstract class VersionService : IVersionService
{
  public const string VERSION_FILENAME = "Version.txt";
  protected readonly IDownloadService _downloadSvc;

  protected VersionService(IDownloadService downloadSvc)
  {
    _downloadSvc = downloadSvc;
  }

  public abstract string UrlPath { get; }

  protected abstract Version GetLocalVersion();

  public Task<UpdateVersionInfo> GetLatestVersion(CancellationToken cancelToken)
  {
    return GetLatestVersion(string.Empty, cancelToken);
  }

  public async Task<UpdateVersionInfo> GetLatestVersion(string baseUrl, CancellationToken cancelToken)
  {
    var localVersion = GetLocalVersion();
    var pendingVersion = GetPendingVersion() ?? new Version();
    var remoteVersion = new Version();

    if (!string.IsNullOrEmpty(baseUrl))
    {
      var possibleRemoteVersion = await GetRemoteVersion(baseUrl, cancelToken);
      if (possibleRemoteVersion != null)
      {
        remoteVersion = possibleRemoteVersion;
      }
    }

    return new UpdateVersionInfo
    {
      Version = localVersion,
      Source = UpdateVersionSource.Local
    };
  }

  private Version ParseVersionFromFile(string path)
  {
    if (!File.Exists(path))
      return null;
    var version = File.ReadAllLines(path).FirstOrDefault() ?? string.Empty;
    if (!Version.TryParse(version, out var parsed))
    {
      return null;
    }

    return parsed;
  }

  protected Version GetPendingVersion()
  {
    var path = Path.Combine(DownloadService.PENDING_PATH, UrlPath, VERSION_FILENAME);
    return ParseVersionFromFile(path);
  }

  protected async Task<Version> GetRemoteVersion(string baseUrl, CancellationToken cancelToken)
  {
    return new Version(1, 0);
  }

  public async Task<bool> IsLaterVersionAvailable(string baseUrl, CancellationToken cancelToken)
  {
    var newVersionInfo = await GetLatestVersion(baseUrl, CancellationToken.None);
    return newVersionInfo.Version.CompareTo(GetLocalVersion()) == 1;
  }
}
