/*
 * Describes a category with an optional id and order, type and status strings, alias entries and
 * per-locale translated names; the nullable id and order may be left unset.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using static System.Runtime.InteropServices.JavaScript.JSType;
using Alchemy.RestApi.Models;


namespace Alchemy.RestApi.Interfaces
{
    public interface ICategory
    {
        int? id { get; set; }
        string name { get; set; }

        string type { get; set; }

        int? order { get; set; }

        string status { get; set; }

        List<Alias> aliases { get; set; }

        List<Translation> translated_names { get; set; }

    }
}
