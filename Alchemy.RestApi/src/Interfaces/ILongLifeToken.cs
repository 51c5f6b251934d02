/*
 * Describes a long life token by its id, LongLifeTokenType, optional expiration date, owning user
 * and capabilities.
 */
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    /// <summary>
    /// Long life token interface.
    /// </summary>
    public interface ILongLifeToken
    {
        string id { get; set; }
        LongLifeTokenType type { get; set; }
        DateTime? expiration_date { get; set; }
        User user { get; set; }
        Capabilities capabilities { get; set; }
    }
}
