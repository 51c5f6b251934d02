/*
 * Holds from and to strings and a list of text entries, so several strings travel in one object.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class TranslateText : ITranslateText
    {
        public string from { get; set; }
        public string to { get; set; }
        public List<string> text { get; set; }
    }
}
