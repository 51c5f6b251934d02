/*
 * Carries the path of the installer file to be run.
 */
namespace Alchemy.Player.UpdaterShared.Models;

public class InstallRequest
{
	public string InstallerPath { get; set; } = string.Empty;
}
