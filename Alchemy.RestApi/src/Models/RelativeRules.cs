/*
 * Implements IRelativeRules with nullable day counts, cycle length and completion window, plus the
 * relative time and timezone kept as raw strings without parsing.
 */
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class RelativeRules : IRelativeRules
    {
        public int? relative_days { get; set; }

        public string relative_time { get; set; }

        public string relative_timezone { get; set; }

        public int? start_delay_days { get; set; }

        public int? cycle_length { get; set; }

        public int? completion_window { get; set; }
    }
}
