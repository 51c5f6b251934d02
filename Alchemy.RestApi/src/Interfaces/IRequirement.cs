/*
 * Describes a requirement with optional id and priority, a type and name, and ParentCourse
 * details; internal to this assembly.
 */
using Alchemy.RestApi.Models;
using System.Text.Json.Serialization;

namespace Alchemy.RestApi.Interfaces
{
    internal interface IRequirement
    {
        int? id { get; set; }

        string type { get; set; }

        string name { get; set; }

        ParentCourse details { get; set; }

        int? priority { get; set; }
    }
}
