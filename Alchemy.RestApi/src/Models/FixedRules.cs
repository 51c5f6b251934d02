/*
 * Implements IFixedRules with nullable start and end dates, either of which may be left unset.
 */
using System;
using System.Text.Json.Serialization;
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class FixedRules : IFixedRules
    {
        public DateTime? start_date { get; set; }

        public DateTime? end_date { get; set; }
    }
}
