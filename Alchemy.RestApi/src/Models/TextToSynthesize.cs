/*
 * Holds six string settings: the text plus voice id, engine, language code, output format and text
 * type, all null unless assigned.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class TextToSynthesize : ITextToSynthesize
    {
        public string text {  get; set; }
        public string voice_id {  get; set; }
        public string engine {  get; set; }
        public string language_code {  get; set; }
        public string output_format {  get; set; }
        public string text_type {  get; set; }
    }
}
