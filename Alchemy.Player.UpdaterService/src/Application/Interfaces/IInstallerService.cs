namespace Alchemy.Player.UpdaterService.Application.Interfaces;

/// <summary>
/// LaunchInstaller returns whether the installer at the path was started.
/// </summary>
public interface IInstallerService
{
    bool LaunchInstaller(string path);
    Task DownloadWhatsNewAsync(string destinationDirectory);
}
