/*
 * Takes the installed player version from the registry's PlayerVersion string through
 * Version.Parse. UrlPath "Player" names the subfolder that VersionService uses for the pending and
 * remote version files.
 */
using System;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public class PlayerVersionService : VersionService, IPlayerVersionService
{
  private readonly IQuatetroRegistry _registry;

  public PlayerVersionService(IDownloadService downloadService, IQuatetroRegistry registry)
    : base(downloadSvc: downloadService)
  {
    _registry = registry;
  }

  public override string UrlPath => "Player";


  protected override Version GetLocalVersion()
  {
    return Version.Parse(_registry.PlayerVersion);
  }
}
