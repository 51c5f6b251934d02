/*
 * Holds a category with nullable id and order, name, type and status strings, plus its aliases and
 * translated names as lists.
 */
using Alchemy.RestApi.Interfaces;
using System.Collections.Generic;

namespace Alchemy.RestApi.Models
{
    public sealed class Category : ICategory
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public int? order { get; set; }
        public string status { get; set; }
        public List<Alias> aliases { get; set; }
        public List<Translation> translated_names { get; set; }
    }
}
