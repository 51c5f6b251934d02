/*
 * Implements IRequirement; details holds a ParentCourse, and priority is a nullable int that may
 * be left unset.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Requirement : IRequirement
    {
        public int? id { get; set; }

        public string type { get; set; }

        public string name { get; set; }

        public ParentCourse details { get; set; }

        public int? priority { get; set; }
    }
}
