/*
 * Pairs a version with the source it came from; Version starts at 0.0 rather than null.
 */
using Alchemy.Player.UpdaterService.Enums;

namespace Alchemy.Player.UpdaterService.DTO
{
    public class UpdateVersionInfo
    {
        public Version Version { get; set; } = new Version();
        public UpdateVersionSource Source { get; set; }
    }
}
