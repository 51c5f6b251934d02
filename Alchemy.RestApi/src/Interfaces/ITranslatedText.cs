/*
 * Holds the strings returned for a translation request as a list.
 */
using RestSharp;
using System.Collections.Generic;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ITranslatedText
    {
        List<string> translated_text { get; set; }
    }
}
