/*
 * Reports the installed version as the assembly version of a fixed executable in the updates
 * folder, or a default-constructed Version when that file is absent. UrlPath "Blackbox" names the
 * subfolder that VersionService uses for the pending and remote version files.
 */
using System;
using System.IO;
using System.Reflection;
using BriraTix.Core.Infrastructure;
using BriraTix.Core.Interface;

namespace BriraTix.Core.Service;

public class BlackboxVersionService : VersionService, IBlackboxVersionService
{
  public BlackboxVersionService(IDownloadService downloadSvc)
    : base(downloadSvc)
  {
  }

  public override string UrlPath => "Blackbox";

  protected override Version GetLocalVersion()
  {
    if (!File.Exists(@"C:\ProgramData\Alchemy Systems\Quatetro\_Updates\Blackbox\BriraTix.Update.Blackbox.exe"))
    {
      return new Version();
    }

    return AssemblyName.GetAssemblyName(@"C:\ProgramData\Alchemy Systems\Quatetro\_Updates\Blackbox\BriraTix.Update.Blackbox.exe").Version;
  }
}
