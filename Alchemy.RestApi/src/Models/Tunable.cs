/*
 * Holds id and category strings with a value typed as object, so it can carry any kind of value.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class Tunable : ITunable
    {
        public string id { get; set; }
        public string category { get; set; }
        public object value { get; set; }
    }
}
