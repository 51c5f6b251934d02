/*
 * Identifies a group by a numeric id, a type string and a name.
 */
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Interfaces
{
    public interface IGroup
    {
        int id { get; set; }
        string type { get; set; }
        string name { get; set; }
    }
}
