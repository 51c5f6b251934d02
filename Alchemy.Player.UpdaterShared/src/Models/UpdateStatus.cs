/*
 * Update flags plus the last check time and optional available and current versions, either of
 * which may be null.
 */
using System;

namespace Alchemy.Player.UpdaterShared.Models;

public class UpdateStatus
{
	public bool UpdateAvailable { get; set; }
	public bool Downloaded { get; set; }
	public bool InstallRequested { get; set; }
	public DateTime LastChecked { get; set; }
	public Version? AvailableVersion { get; set; }
	public Version? CurrentVersion { get; set; }
}
