/*
 * Defines the full property set of a course: identifiers (id, code, version, external_id),
 * descriptive text, locale, scoring and duration numbers, status and publication flags, related
 * builds, worksites, parent course and media, and who created or modified it and when.
 */
using Alchemy.RestApi.Models;
using System;

namespace Alchemy.RestApi.Interfaces
{
    public interface ICourse
    {
        int id { get; set; }
        string code { get; set; }
        string version { get; set; }
        string external_id { get; set; }
        string name { get; set; }
        string intro { get; set; }
        string locale { get; set; }
        /// <summary>
        /// Nullable numbers and flags here stay null when no value is present, so callers must
        /// check HasValue before reading them.
        /// </summary>
        double? passing_percent { get; set; }
        double? estimated_duration { get; set; }
        string status { get; set; }
        string type { get; set; }
        bool? company_specific { get; set; }
        string description { get; set; }
        string release_notes { get; set; }
        bool? has_published_tests { get; set; }
        bool? has_published_evals { get; set; }
        bool? has_published_observations { get; set; }
        List<string> targets { get; set; }
        List<Build> builds { get; set; }
        List<Worksite> worksites { get; set; }
        ParentCourse parent { get; set; }
        Media media { get; set; }
        bool? resumable { get; set; }
        User creator { get; set; }
        User modifier { get; set; }
        DateTime? created_at { get; set; }
        DateTime? modified_at { get; set; }
    }
}
