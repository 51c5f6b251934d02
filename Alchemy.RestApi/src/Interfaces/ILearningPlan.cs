/*
 * Describes a learning plan: identity and type, whether it repeats, lock and archive state, fixed
 * and relative scheduling rules, subscription and access groups, requirements, timestamps,
 * translated names and an optional grace period in days.
 */
using Alchemy.RestApi.Models;
using System.Text.Json.Serialization;
using System;

namespace Alchemy.RestApi.Interfaces
{
    public interface ILearningPlan
    {
        int id { get; set; }
        string name { get; set; }
        string code { get; set; }
        bool company_specific { get; set; }
        string type { get; set; }
        /// <summary>
        /// company_specific and repeats are non-nullable bools, so a value never assigned reads as
        /// false.
        /// </summary>
        bool repeats { get; set; }
        User locker { get; set; }
        DateTime? locked_at { get; set; }
        DateTime? archived_at { get; set; }
        User creator { get; set; }
        FixedRules fixed_rules { get; set; }
        RelativeRules relative_rules { get; set; }
        List<Worksite> subscription_groups { get; set; }
        List<Worksite> access_groups { get; set; }
        List<Requirement> requirements { get; set; }
        DateTime? created_at { get; set; }
        DateTime? modified_at { get; set; }
        List<Translation> translated_names { get; set; }
        int? grace_period_days { get; set; }
    }
}
