/*
 * Implements ILongLifeToken with auto-properties; type holds a LongLifeTokenType, while user and
 * capabilities use the same User and Capabilities models as IAuthenticationToken.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    /// <summary>
    /// Long life token model.
    /// </summary>
    public sealed class LongLifeToken : ILongLifeToken
    {
        public string id { get; set; }
        public LongLifeTokenType type { get; set; }
        public DateTime? expiration_date { get; set; }
        public User user { get; set; }
        public Capabilities capabilities { get; set; }
    }
}
