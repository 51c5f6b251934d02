/*
 * Describes a worksite with a nullable id and order, plus a name, type, status, timezone, aliases
 * and another identifier string.
 */
using RestSharp;
using System.Collections.Generic;

using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IWorksite
    {
        int? id { get; set; }
        string type { get; set; }
        string name { get; set; }
        int? order { get; set; }
        string status { get; set; }
        List<Alias> aliases { get; set; }
        string timezone { get; set; }
        string netsuiteid { get; set; }
    }
}
