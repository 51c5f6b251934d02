/*
 * Implements ILearningPlan as a sealed class of auto-properties, nesting FixedRules,
 * RelativeRules, requirements and group lists so one object carries a whole plan.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;
using System;

namespace Alchemy.RestApi.Models
{
    public sealed class LearningPlan : ILearningPlan
    {
        public int id { get; set; }

        public string name { get; set; }

        public string code { get; set; }

        public bool company_specific { get; set; }

        public string type { get; set; }

        public bool repeats { get; set; }

        public User locker { get; set; }

        public DateTime? locked_at { get; set; }

        /// <summary>
        /// fixed_rules and relative_rules are separate properties; nothing here makes them
        /// exclusive, so both may be set or both null.
        /// </summary>
        public FixedRules fixed_rules { get; set; }

        public RelativeRules relative_rules { get; set; }

        public List<Worksite> subscription_groups { get; set; }

        public List<Worksite> access_groups { get; set; }

        public List<Requirement> requirements { get; set; }

        public User creator { get; set; }

        public DateTime? archived_at { get; set; }

        public DateTime? created_at { get; set; }

        public DateTime? modified_at { get; set; }

        public List<Translation> translated_names { get; set; }

        /// <summary>
        /// Nullable, so null means no value was given, which is distinct from 0 days.
        /// </summary>
        public int? grace_period_days { get; set; }
    }
}
