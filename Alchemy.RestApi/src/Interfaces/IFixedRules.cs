/*
 * Holds an optional start and end date; internal to this assembly.
 */
using System;

namespace Alchemy.RestApi.Interfaces
{
    internal interface IFixedRules
    {
        DateTime? start_date { get; set; }

        DateTime? end_date { get; set; }
    }
}
