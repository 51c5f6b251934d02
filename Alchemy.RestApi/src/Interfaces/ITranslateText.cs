/*
 * Carries a translation request: from and to values, plus a list of strings to translate.
 */
using RestSharp;
using System.Collections.Generic;
using System.Linq;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ITranslateText
    {
        string from { get; set; }
        string to { get; set; }
        List<string> text { get; set; }
    }
}
