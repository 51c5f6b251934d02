/*
 * Pairs a locale string with a name string for one translation entry.
 */
using RestSharp;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ITranslation
    {
        string locale { get; set; }
        string name { get; set; }
    }
}
