/*
 * Plain holder for an update's version, URL and hash, all as optional strings.
 */
namespace Alchemy.Player.UpdaterService.DTO
{
    public class UpdateInfo
    {
        public string? Version { get; set; }
        public string? Url { get; set; }
        public string? Hash { get; set; }
    }
}
