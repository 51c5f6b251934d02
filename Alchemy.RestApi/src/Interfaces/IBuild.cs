/*
 * Identifies a build by a numeric id and a name.
 */
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Interfaces
{
    public interface IBuild
    {
        int id { get; set; }
        string name { get; set; }
    }
}
