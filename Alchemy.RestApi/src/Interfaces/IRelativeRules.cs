/*
 * Holds optional day counts, a time and timezone string, cycle length and completion window;
 * internal to this assembly.
 */
namespace Alchemy.RestApi.Interfaces
{
    internal interface IRelativeRules
    {
        int? relative_days { get; set; }

        string relative_time { get; set; }

        string relative_timezone { get; set; }

        int? start_delay_days { get; set; }

        int? cycle_length { get; set; }

        int? completion_window { get; set; }
    }
}
