namespace Alchemy.Player.UpdaterService.Application.Interfaces;

/// <summary>
/// LaunchInstaller returns whether the installer at the path ran and exited with code 0.
/// </summary>
public interface IInstallerService
{
    bool LaunchInstaller(string path);
    Task DownloadWhatsNewAsync(string destinationDirectory);
}
