/*
 * A tunable has a string id, a category and an untyped object value that callers must cast.
 */
using RestSharp;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface ITunable
    {
        string id { get; set; }
        string category { get; set; }
        object value { get; set; }
    }
}
