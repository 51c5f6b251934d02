/*
 * Reports the service as running, along with the current UTC time and the executing assembly's
 * version, or "unknown" when the assembly has no version.
 */
using Alchemy.Player.UpdaterService.Application.Interfaces;
using Alchemy.Player.UpdaterShared.Models;

using System.Reflection;

namespace Alchemy.Player.UpdaterService.Application.Services
{
    public class StatusService : IStatusService
    {
        /// <summary>
        /// Set once in the constructor, so the elapsed time computed in GetStatus counts from when
        /// the service was created.
        /// </summary>
        private readonly DateTime _startTimeUtc;

        public StatusService()
        {
            _startTimeUtc = DateTime.UtcNow;
        }

        public ServiceStatusModel GetStatus()
        {
            var uptime = DateTime.UtcNow - _startTimeUtc;

            return new ServiceStatusModel
            {
                Status = "Running",
                UtcTimestamp = DateTime.UtcNow,
                Version = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "unknown"
            };
        }
    }
}
