/*
 * Implements ILocale with a single locale string property.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class Locale : ILocale
    {
        public string locale { get; set; }
    }
}
