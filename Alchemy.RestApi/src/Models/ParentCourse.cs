/*
 * Implements IParentCourse with plain auto-properties; id is a non-nullable int defaulting to 0,
 * while categories and translated_names stay null unless assigned.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using System;

namespace Alchemy.RestApi.Models
{
    public sealed class ParentCourse : IParentCourse
    {
        public int id { get; set; }

        public string code { get; set; }

        public string name { get; set; }

        public bool? company_specific { get; set; }

        public List<Category> categories { get; set; }

        public User creator { get; set; }

        public User modifier { get; set; }

        public DateTime? created_at { get; set; }

        public DateTime? modified_at { get; set; }

        public List<Translation> translated_names { get; set; }
    }
}
