/*
 * Implements IWorksite with nullable id and order, type, name and status strings, aliases, a
 * timezone and the netsuiteid string.
 */
using Alchemy.RestApi.Interfaces;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Models
{
    public sealed class Worksite : IWorksite
    {
        public int? id { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public int? order { get; set; }
        public string status { get; set; }
        public List<Alias> aliases { get; set; }
        public string timezone { get; set; }
        public string netsuiteid { get; set; }
    }
}
