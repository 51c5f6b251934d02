/*
 * Pairs a chosen Version with the UpdateVersionSource it came from, in the form that
 * VersionService.GetLatestVersion returns.
 */
using System;
using BriraTix.Core.Infrastructure;

namespace BriraTix.Core;

public class UpdateVersionInfo
{
  public UpdateVersionInfo()
  {
  }

  public Version Version { get; set; }

  public UpdateVersionSource Source { get; set; }
}
