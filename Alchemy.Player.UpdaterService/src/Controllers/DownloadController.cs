using Microsoft.AspNetCore.Mvc;
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Models;

namespace Alchemy.Player.UpdaterService.Controllers
{
    /// <summary>
    /// With ApiController, invalid model binding returns an automatic 400 before this action runs.
    /// </summary>
    [ApiController]
    [Route("api/v1/update")]
    public class DownloadController : ControllerBase
    {
        private readonly IDownloadService _downloadService;
        public DownloadController(IDownloadService downloadService)
        {
            _downloadService = downloadService;
        }

        /// <summary>
        /// Endpoint to download the installer file.
        /// Pass the installer name (e.g. "quatetro-setup.exe") and the destination path.
        /// </summary>
        [HttpPost("download")]
        public async Task<ActionResult<DownloadResponse>> DownloadUpdate([FromBody] DownloadRequest request)
        {
            // Ensure the request contains a valid destination path.
            if (string.IsNullOrWhiteSpace(request.DestinationPath))
                return BadRequest(new DownloadResponse { Success = false, Message = "Destination path is required." });

            // Use the download service injected via DI
            DownloadResponse response = await _downloadService.DownloadFileAsync(request);

            // A failed download still returns its DownloadResponse, as a 400, so callers should
            // read Success and Message rather than the status code alone.
            return response.Success ? Ok(response) : BadRequest(response);
        }
    }
}
