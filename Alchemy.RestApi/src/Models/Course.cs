/*
 * Implements ICourse as a sealed class of auto-properties with no logic, so it holds exactly the
 * values assigned or deserialized into it.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using System;

namespace Alchemy.RestApi.Models
{
    /// <summary>
    /// Contains course parameters (courses get attached to a learning plan)
    /// </summary>

    public sealed class Course : ICourse
    {
        /// <summary>
        /// id is a non-nullable int, so a course never given an id reads as 0 rather than null.
        /// </summary>
        public int id { get; set; }
        public string code { get; set; }
        public string version { get; set; }
        public string external_id { get; set; }
        public string name { get; set; }
        public string intro { get; set; }
        public string locale { get; set; }
        public double? passing_percent { get; set; }
        public double? estimated_duration { get; set; }
        public string status { get; set; }
        public string type { get; set; }
        public bool? company_specific { get; set; }
        public string description { get; set; }
        public string release_notes { get; set; }
        public bool? has_published_tests { get; set; }
        public bool? has_published_evals { get; set; }
        public bool? has_published_observations { get; set; }
        /// <summary>
        /// List and object properties have no initializer and stay null until assigned, so check
        /// them before iterating.
        /// </summary>
        public List<string> targets { get; set; }
        public List<Build> builds { get; set; }
        public List<Worksite> worksites { get; set; }
        public Media media { get; set; }
        public bool? resumable { get; set; }
        /// <summary>
        /// parent holds a ParentCourse, a lighter shape with categories and translated names in
        /// place of the full course fields.
        /// </summary>
        public ParentCourse parent { get; set; }
        public User creator { get; set; }
        public User modifier { get; set; }
        public DateTime? created_at { get; set; }
        public DateTime? modified_at { get; set; }
    }
}
