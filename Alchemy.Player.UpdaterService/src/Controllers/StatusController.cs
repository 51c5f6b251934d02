/*
 * Serves GET api/v1/status, returning the status service's ServiceStatusModel with 200. The
 * controller adds no logic or error handling of its own.
 */
using Microsoft.AspNetCore.Mvc;
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Models;

namespace Alchemy.Player.UpdaterService.Controllers
{
    [ApiController]
    [Route("api/v1/[controller]")]
    public class StatusController : ControllerBase
    {
        private readonly IStatusService _statusService;
        public StatusController(IStatusService statusService)
        {
            _statusService = statusService;
        }

        [HttpGet]
        public IActionResult Get()
        {
            ServiceStatusModel status = _statusService.GetStatus();
            return Ok(status);
        }
    }
}
