/*
 * Holds an alias string and its string id, listed by Category.
 */
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class Alias : IAlias
    {
        public string id { get; set; }
        public string alias { get; set; }
    }
}
