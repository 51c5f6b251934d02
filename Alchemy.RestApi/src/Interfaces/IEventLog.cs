/*
 * Describes an event log entry: severity, product and message strings, plus free-form string
 * key-value details.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Alchemy.RestApi.Models;

namespace Alchemy.RestApi.Interfaces
{
    public interface IEventLog
    {
        string severity { get; set; }
        string product { get; set; } 
        string message { get; set; } 
        Dictionary<string,string> details { get; set; }
    }
}
