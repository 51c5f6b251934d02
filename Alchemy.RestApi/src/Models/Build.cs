/*
 * Holds a build record: an integer id and a name string.
 */
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Build : IBuild
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
