/*
 * Serves GET api/v1/progress, returning the progress service's current ProgressModel with status
 * 200. It has no ApiController attribute and relies on its explicit Route and HttpGet attributes.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Models;
using Microsoft.AspNetCore.Mvc;

namespace Alchemy.Player.UpdaterService.Controllers
{
    [Route("api/v1/[controller]")]
    public class ProgressController : ControllerBase
    {
        private readonly IProgressService _progressService;

        public ProgressController(IProgressService progressService)
        {
            _progressService = progressService;
        }

        [HttpGet]
        public IActionResult Get()
        {
            ProgressModel progress = _progressService.GetProgress();
            return Ok(progress);
        }
    }
}
