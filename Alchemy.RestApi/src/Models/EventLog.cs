/*
 * Implements IEventLog with plain auto-properties; details is a string-to-string dictionary that
 * stays null unless assigned.
 */
using Alchemy.RestApi.Interfaces;

namespace Alchemy.RestApi.Models
{
    public sealed class EventLog : IEventLog
    {
        public string severity { get; set; }
        public string product { get; set; }
        public string message { get; set; }
        public Dictionary<string,string> details { get; set; }
    }
}
