/*
 * Result of a download: whether it succeeded, plus a message.
 */
namespace Alchemy.Player.UpdaterShared.Models;

public class DownloadResponse
{
	public bool Success { get; set; }
	public string Message { get; set; } = string.Empty;
}
