/*
 * Serves GET api/v1/update/status by awaiting the update status service and returning its result
 * with 200. Exceptions from the service are not caught here, so they propagate to the framework.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Alchemy.Player.UpdaterService.Controllers
{
    [ApiController]
    [Route("api/v1/[controller]")]
    public class UpdateController : ControllerBase
    {
        private readonly IUpdateStatusService _statusService;

        public UpdateController(IUpdateStatusService statusService)
        {
            _statusService = statusService;
        }

        /// <summary>
        /// Endpoint to get the current update status.
        /// </summary>
        [HttpGet("status")]
        public async Task<IActionResult> GetStatus()
        {
            var status = await _statusService.GetStatusAsync();
            return Ok(status);
        }
    }
}
