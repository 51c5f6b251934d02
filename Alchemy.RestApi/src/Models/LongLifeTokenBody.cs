/*
 * Carries the token type as a plain string, unlike the typed property on LongLifeToken.
 */
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class LongLifeTokenBody
    {
        public string type { get; set; }
    }
}
