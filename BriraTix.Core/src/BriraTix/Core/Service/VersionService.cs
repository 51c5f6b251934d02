/*
 * Picks the newest of three versions: the installed one from the subclass's GetLocalVersion, a
 * Version.txt in the pending updates folder, and a Version.txt downloaded from baseUrl. The
 * pending and remote files sit under the subfolder named by UrlPath. A missing or unreadable
 * pending or remote file counts as a default-constructed Version, and an empty baseUrl skips the
 * network. Comparisons are strict, so on a tie the earlier source wins: local 1.2.0, pending 1.3.0
 * and remote 1.3.0 yield Pending.
 */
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

    var latest = new UpdateVersionInfo
    {
      Version = localVersion,
      Source = UpdateVersionSource.Local
    };

    if (pendingVersion.CompareTo(latest.Version) > 0)
    {
      latest = new UpdateVersionInfo { Version = pendingVersion, Source = UpdateVersionSource.Pending };
    }

    if (remoteVersion.CompareTo(latest.Version) > 0)
    {
      latest = new UpdateVersionInfo { Version = remoteVersion, Source = UpdateVersionSource.Remote };
    }

    return latest;
  }

  private Version ParseVersionFromFile(string path)
  {
    if (!File.Exists(path))
      return null;
    // Only the first line is read. An empty file or text that does not parse gives null, just as a
    // missing file does.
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

  /// <summary>
  /// Reads the Version.txt served beside the payload (baseUrl/UrlPath/Version.txt); null when it
  /// cannot be fetched or read.
  /// </summary>
  protected async Task<Version> GetRemoteVersion(string baseUrl, CancellationToken cancelToken)
  {
    // TrimEnd('/') avoids a doubled slash: base "x/updates/" with UrlPath "Player" gives
    // "x/updates/Player/Version.txt".
    var url = $"{baseUrl.TrimEnd('/')}/{UrlPath}/{VERSION_FILENAME}";
    // A fresh GUID folder for each call keeps concurrent checks from sharing one temp file;
    // DownloadFileAsync creates the folder.
    var tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), VERSION_FILENAME);
    try
    {
      return await _downloadSvc.DownloadFileAsync(url, tempPath, cancelToken) ? ParseVersionFromFile(tempPath) : null;
    }
    finally
    {
      // Removes the folder and its file after parsing. It also runs after a failed or cancelled
      // download, which deletes the file but leaves the folder behind.
      if (Directory.Exists(Path.GetDirectoryName(tempPath)))
      {
        Directory.Delete(Path.GetDirectoryName(tempPath), true);
      }
    }
  }

  public async Task<bool> IsLaterVersionAvailable(string baseUrl, CancellationToken cancelToken)
  {
    var newVersionInfo = await GetLatestVersion(baseUrl, cancelToken);
    // Compares the chosen version with a second read of the local version; a result of 1 means the
    // pending or remote version was newer.
    return newVersionInfo.Version.CompareTo(GetLocalVersion()) == 1;
  }
}
