/*
 * Pairs a locale string with the name given for that locale.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Translation : ITranslation
    {
        public string locale { get; set; }

        public string name { get; set; }
    }
}
