/*
 * Holds a single list of translated_text strings.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class TranslatedText : ITranslatedText
    {
        public List<string> translated_text { get; set; }
    }
}
