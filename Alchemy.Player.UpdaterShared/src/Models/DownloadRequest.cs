namespace Alchemy.Player.UpdaterShared.Models;

public class DownloadRequest
{
	/// <summary>
	/// Supplied by the caller rather than chosen by the service.
	/// </summary>
	public string DestinationPath { get; set; } = string.Empty; // controller tells service where to save
	public string InstallerName { get; set; } = string.Empty; // e.g., 'PlayerSetup.exe'
}
