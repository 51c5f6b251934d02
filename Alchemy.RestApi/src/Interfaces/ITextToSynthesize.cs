/*
 * Carries the input for a text-to-speech request: the text plus the voice, engine, language,
 * output format and text type settings, all as strings.
 */
using RestSharp;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ITextToSynthesize
    {
        string text { get; set; }
        string voice_id { get; set; }
        string engine { get; set; }
        string language_code { get; set; }
        string output_format { get; set; }
        string text_type { get; set; }


    }
}
