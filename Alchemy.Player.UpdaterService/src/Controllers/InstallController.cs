/*
 * Exposes two POST endpoints under api/v1/update that hand work to the installer service. One
 * launches an installer at a path the caller supplies, and the other downloads WhatsNew.xml into
 * the pending Player folder. Both log the request and map the outcome to HTTP: 200 with a message
 * on success, 400 for a missing path, and a 500 problem response when the service reports failure
 * or throws.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Microsoft.AspNetCore.Mvc;

namespace Alchemy.Player.UpdaterService.Controllers
{
    /// <summary>
    /// Shares the api/v1/update prefix with DownloadController; the action routes install and
    /// download-whatsnew keep the endpoints apart.
    /// </summary>
    [ApiController]
    [Route("api/v1/update")]
    public class InstallController : ControllerBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the InstallController.
        /// Injects the InstallerService for the main installer
        /// and the logger.
        /// </summary>
        public InstallController(
            IInstallerService installerService,
            ICustomLogger logger)
        {
            _installerService = installerService;
            _logger = logger;
        }

        #endregion


        #region API Methods

        /// <summary>
        /// Installs an update by executing the installer.
        /// The request must include the full path to the installer (e.g. C:\ProgramData\Alchemy Systems\...).
        /// </summary>
        [HttpPost("install")]
        public IActionResult InstallUpdate([FromBody] InstallRequest request)
        {
            // A null body or a blank path is rejected before any logging or launch, with a 400
            // whose body is an anonymous object.
            if (request == null || string.IsNullOrWhiteSpace(request.InstallerPath))
                return BadRequest(new { Message = "Installer path is required." });

            try
            {
                _logger.Log($"Received install request for path: {request.InstallerPath}", 
                    Category.Info, Priority.Low);

                // The path is passed through unchanged; whether it exists or points at an
                // installer is left to LaunchInstaller.
                var success = _installerService.LaunchInstaller(request.InstallerPath);
                if (!success)
                {
                    _logger.Log($"Installer failed to launch for path: {request.InstallerPath}", 
                        Category.Info, Priority.Low);
                    // A false return becomes a 500 problem response, the same status as an
                    // exception, but with a fixed detail instead of an exception message.
                    return Problem(
                            detail: "The installer could not be launched.", 
                            statusCode: 500, 
                            title: "Installer launch failed"
                    );
                }

                _logger.Log($"Installer launched successfully for path: {request.InstallerPath}", 
                    Category.Info, Priority.Low);
                return Ok(new { Message = "Installer launched successfully." });
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to launch installer from zip: {ex.Message}", 
                    Category.Error, Priority.Low);
                // The exception message is sent back to the caller as the problem detail.
                return Problem(
                        detail: ex.Message, 
                        statusCode: 500, 
                        title: "Error launching installer"
                );
            }
        }

        /// <summary>
        /// Downloads WhatsNew.xml into the pending Player update folder.
        /// POST: /api/v1/update/download-whatsnew
        /// </summary>
        [HttpPost("download-whatsnew")]
        public async Task<IActionResult> DownloadWhatsNew()
        {
            try
            {
                _logger.Log("Received request to download WhatsNew.xml", 
                    Category.Info, Priority.Low);

                // Get the pending download path
                string channelPath = "Player";
                // Builds ...\Alchemy Systems\Quatetro\_Updates\Pending\Player under
                // CommonApplicationData, the Player counterpart of the Blackbox pending folder
                // used by the BlackBox classes.
                string pendingPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Alchemy Systems", "Quatetro", "_Updates", "Pending", channelPath
                );

                // Success is assumed once the call completes; only an exception leads to the 500
                // response below.
                await _installerService.DownloadWhatsNewAsync(pendingPath);

                _logger.Log("WhatsNew.xml download completed successfully", 
                    Category.Info, Priority.Low);

                return Ok(new { Message = "WhatsNew.xml downloaded successfully." });
            }
            catch (Exception ex)
            {
                _logger.Log($"Failed to download WhatsNew.xml: {ex.Message}", 
                    Category.Error, Priority.Low);

                return Problem(
                    detail: ex.Message,
                    statusCode: 500,
                    title: "Error downloading WhatsNew.xml");
            }
        }

        #endregion


        #region Variables

        private readonly ICustomLogger _logger;
        private readonly IInstallerService _installerService;

        #endregion
    }
}
